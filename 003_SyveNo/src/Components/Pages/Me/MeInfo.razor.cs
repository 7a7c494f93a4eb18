namespace SyveNo.Components.Pages.Me;

using BlazorComponent;
using ClientApi.Config;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Shares.Dtos.Client;
using Shares.Enums;
using System;
using System.Threading.Tasks;

[Authorize]
[Route("/me-info")]
public partial class MeInfo : ComponentBase
{
    /// <summary>
    /// Starts non-null so the markup's null guard passes before the load finishes; the page first
    /// renders an empty profile.
    /// </summary>
    private ModelUserInfo model = new ModelUserInfo();

    /// <summary>
    /// The first render happens before GetUserInfo returns, so StateHasChanged below is what shows
    /// the loaded data. A failed load reaches the renderer through the returned task.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        StatusBarHelper.SetGrayBar();
        model = await _userSvc.GetUserInfo(false);

        StateHasChanged();
    }

    private string AvatarColor()
    {
        var color = "";
        switch (model?.Gender)
        {
            case EnumGenderType.男:
                color = "primary";
                break;

            case EnumGenderType.女:
                color = "red";
                break;

            default:
                color = "primary";
                break;
        }
        return color;
    }

    public string AvatarCode
    {
        get
        {
            if (string.IsNullOrWhiteSpace(model?.Name)) return "";
            // The first character only; an empty or whitespace name gives an empty avatar.
            return model.Name.Substring(0, 1).ToUpper();
        }
    }
    bool sexSheet = false;
    public void mOpenContactEditSheet()
    {
        // The form gets copies, so edits that are cancelled never reach the model.
        contactEditObj.phone = this.model?.Phone ?? "";
        contactEditObj.email = this.model?.Email ?? "";
        contactEditObj.sheet = true;
    }

    private bool _contactValid = true;
    private MForm refContactForm = default!;
    ContactEditModel contactEditObj = new ContactEditModel();
    public async Task mSaveContact()
    {
        if (refContactForm.Validate())
        {
            DtoUpdateMyUserRequest dtoRequest = new DtoUpdateMyUserRequest();
            dtoRequest.Email = contactEditObj.email;
            dtoRequest.Phone = contactEditObj.phone;
            // The gender is sent with the contact fields, so a contact save keeps the current
            // gender; an unloaded model sends 未知.
            dtoRequest.Gender = this.model?.Gender ?? EnumGenderType.未知;
            var res = await _userApi.UpdateMyUser(dtoRequest);
            // Needs res.Dto to be true as well as Success, like the gender update.
            if (res.Success && res.Dto && model != null)
            {
                model.Email = dtoRequest.Email;
                model.Phone = dtoRequest.Phone;
                // Passing true refetches so the service's cached copy matches the local edits; the
                // result is not used here.
                await _userSvc.GetUserInfo(true);
                await _popSvc.ShowToast("个人信息已更新", AlertTypes.Success);
                contactEditObj.sheet = false;
                this.StateHasChanged();
            }
            else
            {
                await _popSvc.ShowToast("个人信息更新失败", AlertTypes.Warning);
            }

        }
        else
        {
            await _popSvc.ShowToast("格式验证失败，请检查", AlertTypes.Warning);
        }
    }
    public async Task mChangeGender(EnumGenderType gender)
    {
        DtoUpdateMyUserRequest dtoRequest = new DtoUpdateMyUserRequest();
        // Phone and e-mail go out unchanged with the new gender, empty when the model is null.
        dtoRequest.Email = this.model?.Email ?? "";
        dtoRequest.Phone = this.model?.Phone ?? "";
        dtoRequest.Gender = gender;
        var res = await _userApi.UpdateMyUser(dtoRequest);
        // Needs res.Dto to be true as well as Success, like the contact save.
        if (res.Success && res.Dto && model != null)
        {
            model.Gender = dtoRequest.Gender;
            await _userSvc.GetUserInfo(true);
            await _popSvc.ShowToast("性别已更新", AlertTypes.Success);
            sexSheet = false;
            this.StateHasChanged();
        }
        else
        {
            await _popSvc.ShowToast("性别更新失败", AlertTypes.Warning);
        }
    }

    [Inject]
    IPopupService _popSvc { get; set; }
    [Inject]
    UserApi _userApi { get; set; }
    [Inject]
    UserService _userSvc { get; set; }
}

/*
 * Shows a full-screen dialog for editing one flight passenger's identity document and contact
 * phone, then saves it as a user credential through the user API. A parent calls mOpen with a
 * passenger, or with null for an outside user. mInitModel then rebuilds the form and loads that
 * user's saved credentials, which feed the certificate picker. Changing the ID type, the chosen
 * credential or a 身份证 number rewrites other form fields through mIdTypeChange, mCredentialIdChange
 * and mIdNOChange. A valid submit uppercases the names, calls SetCredential and, on success,
 * closes the dialog and raises formChanged, OnRefresh and SelectNewPassenger in that order, while
 * a location-changing handler closes an open dialog on navigation.
 */
using BlazorComponent;
using Blazored.LocalStorage;
using ClientApi.Config;
using Common;
using MiroNex.Basic;
using SyveNo.Components.Shared.Form;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Shares.Dtos.Client;
using Shares.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace SyveNo.Components.Pages.Flight.Com
{
    /// <summary>
    /// The component keeps its state in fields. dialog drives the MDialog value, and form is the
    /// edited model, which is replaced rather than mutated when a passenger opens or a save
    /// succeeds. credentials and credentialOptions cache the passenger's saved documents for the
    /// picker.
    /// </summary>
    [Authorize]
    public class ComPassenger : ComponentBase, IDisposable
    {
        /// <summary>
        /// Used only to register the location-changing handler after the first render.
        /// </summary>
        [Inject] private NavigationManager _navManager { get; set; } = null!;

        /// <summary>
        /// Supplies the signed-in user through GetUserInfo each time mOpen runs.
        /// </summary>
        [Inject]
        private UserService _userSvc { get; set; } = null!;

        [Inject]
        private RegionApi _regionApi { get; set; } = null!;

        /// <summary>
        /// Provides GetCredentialsList when a passenger opens and SetCredential on a valid submit.
        /// </summary>
        [Inject]
        private UserApi _userApi { get; set; } = null!;

       

        /// <summary>
        /// Shows the progress circle around a save and the toast for a failed validation.
        /// </summary>
        [Inject]
        private IPopupService _popSvc { get; set; } = null!;

        /// <summary>
        /// True while the dialog is open. mOpen sets it; the back button, a successful save, the
        /// location-changing handler and the MDialog ValueChanged callback clear it.
        /// </summary>
        private bool dialog = false;

        /// <summary>
        /// Loaded on every mOpen. Its Id becomes form.UserId and is the first argument to
        /// GetCredentialsList.
        /// </summary>
        private ModelUserInfo? userInfo;


        /// <summary>
        /// The EditForm is bound to this instance, so assigning a new one gives the form a new
        /// model and drops the earlier field values.
        /// </summary>
        ModelPassengerEdit form { get; set; } = new ModelPassengerEdit();

        /// <summary>
        /// Raised with the saved form instance after SetCredential succeeds, just before form is
        /// replaced with an empty model.
        /// </summary>
        [Parameter] public EventCallback<ModelPassengerEdit> formChanged { get; set; }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MDialog>(0);
            builder.AddAttribute(1, "Fullscreen", true);
            builder.AddAttribute(2, "Transition", "dialog-bottom-transition");
            builder.AddAttribute(3, "Value", dialog);
            // Writing the value back keeps the dialog field in step when MDialog itself changes
            // its open state.
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => dialog = v));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)mRenderCard);
            builder.CloseComponent();
        }

        private void mRenderCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MCard>(0);
            builder.AddAttribute(1, "Color", "#ffffff");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MAppBar>(0);
                b.AddAttribute(1, "Light", true);
                b.AddAttribute(2, "Color", "#f3f3f3");
                b.AddAttribute(3, "Dense", true);
                b.AddAttribute(4, "Elevation", (StringNumber)0);
                b.AddAttribute(5, "ChildContent", (RenderFragment)mRenderAppBar);
                b.CloseComponent();
                b.OpenComponent<EditForm>(6);
                b.AddAttribute(7, "Model", form);
                // Which of the two callbacks runs depends on the validation that
                // DataAnnotationsValidator, placed inside mRenderForm, performs against the
                // ModelPassengerEdit annotations.
                b.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, mValidSubmit));
                b.AddAttribute(9, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, mInvalidSubmit));
                // The EditContext argument is ignored. The child components reach the context
                // through the cascade that EditForm provides.
                b.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => mRenderForm));
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void mRenderAppBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MButton>(0);
            builder.AddAttribute(1, "Icon", true);
            builder.AddAttribute(2, "Light", true);
            // Only closes the dialog. The form keeps its values, but the next mOpen rebuilds it
            // anyway.
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { dialog = false; }));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MIcon>(0);
                b.AddAttribute(1, "ChildContent", (RenderFragment)(i => i.AddContent(0, "mdi-chevron-left")));
                b.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<MSpacer>(5);
            builder.CloseComponent();
            builder.OpenComponent<MToolbarTitle>(6);
            // Shows the employee name for internal users and "外部人员" for outside users, which
            // includes every form opened with a null passenger, because mInitModel sets IsOutUser
            // there.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(b => b.AddContent(0, !form.IsOutUser ? form.EmployeeName : "外部人员")));
            builder.CloseComponent();
            builder.OpenComponent<MSpacer>(8);
            builder.CloseComponent();
            builder.OpenComponent<MButton>(9);
            builder.AddAttribute(10, "Icon", true);
            builder.AddAttribute(11, "Light", true);
            builder.CloseComponent();
        }

        private void mRenderForm(RenderTreeBuilder builder)
        {
            // Must sit inside the EditForm so the data-annotation rules on form run at submit time
            // and attach messages to the ValidationMessage components.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<MMain>(1);
            builder.AddAttribute(2, "style", "height: calc(100vh - 84px); padding: 0;overflow-y: auto;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MContainer>(0);
                b.AddAttribute(1, "ChildContent", (RenderFragment)mRenderFields);
                b.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<MFooter>(4);
            builder.AddAttribute(5, "App", true);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MButton>(0);
                b.AddAttribute(1, "Color", "primary");
                // A submit-type button inside the EditForm triggers validation, which then leads
                // to mValidSubmit or mInvalidSubmit.
                b.AddAttribute(2, "type", "submit");
                b.AddAttribute(3, "Rounded", true);
                b.AddAttribute(4, "Dark", true);
                b.AddAttribute(5, "Block", true);
                // The label switches on form.IsSaveCLK between the save-frequent-traveller wording
                // and a plain confirm.
                b.AddAttribute(6, "ChildContent", (RenderFragment)(c => c.AddContent(0, form.IsSaveCLK ? "确认并保存常旅客" : "确认信息")));
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void mRenderFields(RenderTreeBuilder builder)
        {
            // The work-number row is hidden when Username is null or blank, as it is for a form
            // started for an outside user.
            if (!string.IsNullOrWhiteSpace(form.Username))
            {
                builder.OpenComponent<SFormRow>(0);
                builder.AddAttribute(1, "label", "工号");
                builder.AddAttribute(2, "required", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(0, form.Username)));
                builder.CloseComponent();
            }

            builder.OpenComponent<SIdTypeBottomSelect>(4);
            builder.AddAttribute(5, "label", "证件类型");
            builder.AddAttribute(6, "placeholder", "请选择证件类型");
            builder.AddAttribute(7, "required", true);
            builder.AddAttribute(8, "value", form.IdType);
            // A type change goes through mIdTypeChange, which may refill or clear the ID number,
            // names, expiry and picker options.
            builder.AddAttribute(9, "valueChanged", EventCallback.Factory.Create<EnumIDType>(this, e => mIdTypeChange(e)));
            builder.AddAttribute(10, "ChildContent", mValidation(() => form.IdType));
            builder.CloseComponent();

            // The picker appears only when more than one credential of the current type exists.
            // With one match, mIdTypeChange already takes it as the latest-expiring credential.
            if (credentialOptions.Count > 1)
            {
                builder.OpenComponent<SBottomSelect<Guid?>>(11);
                builder.AddAttribute(12, "label", "证件选择");
                builder.AddAttribute(13, "placeholder", "多个相同类型证件选择");
                builder.AddAttribute(14, "required", true);
                builder.AddAttribute(15, "options", credentialOptions);
                builder.AddAttribute(16, "value", form.CredentialId);
                // A null selection restores the values of the opened passenger through
                // mCredentialIdChange.
                builder.AddAttribute(17, "valueChanged", EventCallback.Factory.Create<Guid?>(this, e => mCredentialIdChange(e)));
                builder.CloseComponent();
            }

            builder.OpenComponent<SFormRow>(18);
            builder.AddAttribute(19, "label", "证件姓名");
            builder.AddAttribute(20, "required", true);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MRow>(0);
                b.AddAttribute(1, "ChildContent", (RenderFragment)(r =>
                {
                    r.OpenComponent<MCol>(0);
                    // The placeholders ask for Chinese name parts for the 身份证 type and English
                    // surname and given name for other types.
                    r.AddAttribute(1, "ChildContent", mInput(form.IdType == EnumIDType.身份证 ? "中文姓" : "英文姓/Surname", null,
                        form.Surname, v => form.Surname = v, () => form.Surname));
                    r.CloseComponent();
                    r.OpenComponent<MCol>(2);
                    r.AddAttribute(3, "ChildContent", mInput(form.IdType == EnumIDType.身份证 ? "中文名" : "英文名/GivenName", null,
                        form.GivenName, v => form.GivenName = v, () => form.GivenName));
                    r.CloseComponent();
                }));
                b.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SFormRow>(22);
            builder.AddAttribute(23, "label", "证件号码");
            builder.AddAttribute(24, "required", true);
            builder.AddAttribute(25, "ChildContent", mInput("请输入证件号码", "18", form.IdNO, e =>
            {
                form.IdNO = e;
                // This runs on every edit of the number, so for the 身份证 type a valid number
                // overwrites any birth date or gender the user picked by hand.
                mIdNOChange();
            }, () => form.IdNO));
            builder.CloseComponent();

            // Only non-身份证 types ask for nationality, issue country, expiry and gender. For
            // the 身份证 type, birth date and gender come from the ID number.
            if (form.IdType != EnumIDType.身份证)
            {
                builder.OpenComponent<SNationalityBottomSelect>(26);
                builder.AddAttribute(27, "label", "国家/地区");
                builder.AddAttribute(28, "placeholder", "请选择国家/地区");
                builder.AddAttribute(29, "required", true);
                builder.AddAttribute(30, "value", form.HolderNationality);
                // Picking a nationality also sets the issue country to the same code, and the
                // issue-country picker below can still change it on its own.
                builder.AddAttribute(31, "valueChanged", EventCallback.Factory.Create<string>(this, e =>
                {
                    form.HolderNationality = e;
                    form.IssueCountry = e;
                }));
                builder.AddAttribute(32, "ChildContent", mValidation(() => form.HolderNationality));
                builder.CloseComponent();

                builder.OpenComponent<SNationalityBottomSelect>(33);
                builder.AddAttribute(34, "label", "签发国/地区");
                builder.AddAttribute(35, "placeholder", "请选择签发地/地区");
                builder.AddAttribute(36, "required", true);
                builder.AddAttribute(37, "value", form.IssueCountry);
                builder.AddAttribute(38, "valueChanged", EventCallback.Factory.Create<string>(this, v => form.IssueCountry = v));
                builder.AddAttribute(39, "ChildContent", mValidation(() => form.IssueCountry));
                builder.CloseComponent();

                builder.OpenComponent<SDatePicker>(40);
                builder.AddAttribute(41, "label", "证件有效期");
                builder.AddAttribute(42, "required", true);
                builder.AddAttribute(43, "placeholder", "请选择证件有效期");
                // The default and range are recomputed from DateTime.Now on every render: the
                // default is one year ahead, the minimum five years back and the maximum twenty
                // years ahead.
                builder.AddAttribute(44, "defaultValue", DateOnly.FromDateTime(DateTime.Now.AddYears(1)));
                builder.AddAttribute(45, "min", DateOnly.FromDateTime(DateTime.Now.AddYears(-5)));
                builder.AddAttribute(46, "max", DateOnly.FromDateTime(DateTime.Now.AddYears(20)));
                builder.AddAttribute(47, "value", form.ExpireDate);
                builder.AddAttribute(48, "valueChanged", EventCallback.Factory.Create<DateOnly?>(this, v => form.ExpireDate = v));
                builder.AddAttribute(49, "ChildContent", mValidation(() => form.ExpireDate));
                builder.CloseComponent();

                builder.OpenComponent<SGenderBottomSelect>(50);
                builder.AddAttribute(51, "label", "性别");
                builder.AddAttribute(52, "placeholder", "请选择性别");
                builder.AddAttribute(53, "required", true);
                builder.AddAttribute(54, "value", form.Gender);
                builder.AddAttribute(55, "valueChanged", EventCallback.Factory.Create<EnumGenderType>(this, v => form.Gender = v));
                builder.AddAttribute(56, "ChildContent", mValidation(() => form.Gender));
                builder.CloseComponent();
            }

            builder.OpenComponent<SDatePicker>(57);
            builder.AddAttribute(58, "label", "出生日期");
            builder.AddAttribute(59, "required", true);
            builder.AddAttribute(60, "placeholder", "请选择出生日期");
            // The birth date defaults to thirty years ago and may range from a hundred years back
            // to today, all taken from DateTime.Now at render time.
            builder.AddAttribute(61, "defaultValue", DateOnly.FromDateTime(DateTime.Now.AddYears(-30)));
            builder.AddAttribute(62, "min", DateOnly.FromDateTime(DateTime.Now.AddYears(-100)));
            builder.AddAttribute(63, "max", DateOnly.FromDateTime(DateTime.Now));
            builder.AddAttribute(64, "value", form.BirthDate);
            builder.AddAttribute(65, "valueChanged", EventCallback.Factory.Create<DateOnly?>(this, v => form.BirthDate = v));
            builder.AddAttribute(66, "ChildContent", mValidation(() => form.BirthDate));
            builder.CloseComponent();

            builder.OpenComponent<SFormRow>(67);
            builder.AddAttribute(68, "label", "联系手机");
            builder.AddAttribute(69, "required", true);
            builder.AddAttribute(70, "ChildContent", mInput("请输入联系手机", "11", form.Phone, v => form.Phone = v, () => form.Phone));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds an InputText bound through Value, ValueChanged and ValueExpression, followed by a
        /// ValidationMessage for the same expression. InputText needs ValueExpression to identify
        /// the field it edits. The max attribute is added only when max is not null, and the fixed
        /// sequence numbers keep the diff stable either way.
        /// </summary>
        private RenderFragment mInput(string placeholder, string? max, string value, Action<string> valueChanged, Expression<Func<string>> field) => builder =>
        {
            builder.OpenComponent<InputText>(0);
            builder.AddAttribute(1, "placeholder", placeholder);
            if (max != null)
            {
                builder.AddAttribute(2, "max", max);
            }
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddAttribute(5, "ValueExpression", field);
            builder.CloseComponent();
            builder.AddContent(6, mValidation(field));
        };

        /// <summary>
        /// Returns a ValidationMessage for the given property expression, so messages from the
        /// EditForm's validator appear under the matching control.
        /// </summary>
        private static RenderFragment mValidation<TValue>(Expression<Func<TValue>> field) => builder =>
        {
            builder.OpenComponent<ValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
        };


        /// <summary>
        /// The public entry point for a parent. It sets dialog first, then awaits the user info and
        /// the model build before requesting a render. A null passenger starts an empty form for an
        /// outside user.
        /// </summary>
        public async Task mOpen(ModelFlightPassenger passenger = null)
        {
            dialog = true;
            // Both branches of mInitModel replace form, so the form that is finally shown gets its
            // CredentialId from mInitModel.
            form.CredentialId = passenger?.CredentialId;
            userInfo = await _userSvc.GetUserInfo();
            await mInitModel(passenger);
            StateHasChanged();
        }


        /// <summary>
        /// credentials holds every document fetched for the opened passenger. credentialOptions
        /// holds only those matching form.IdType, latest expiry first, and feeds the picker.
        /// </summary>
        public List<DtoUserCredential> credentials { get; set; } = new List<DtoUserCredential>();
        public List<ModelSelectOption<Guid?>> credentialOptions { get; set; } = new List<ModelSelectOption<Guid?>>();

        /// <summary>
        /// Kept so mCredentialIdChange can restore the opened passenger's values when the picker is
        /// cleared.
        /// </summary>
        public ModelFlightPassenger currentPassenger { get; set; } = new ModelFlightPassenger();

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="passenger"></param>
        /// <returns></returns>
        private async Task mInitModel(ModelFlightPassenger passenger)
        {
            // Copies the passenger into a new form, using empty strings for missing name and
            // country parts and 男 for a missing gender.
            if (passenger != null)
            {
                currentPassenger = passenger;
                form = new ModelPassengerEdit
                {
                    Rph = currentPassenger.Rph,
                    EmployeeName = currentPassenger.EmployeeName,
                    Username = currentPassenger.Username,
                    UserId = userInfo?.Id,
                    IsOutUser = currentPassenger.IsOutUser,
                    Key = currentPassenger.UserId,
                    CredentialId = currentPassenger.CredentialId,

                    IdNO = currentPassenger.IdNO,
                    BirthDate = currentPassenger.Identity?.BirthDate,
                    ExpireDate = currentPassenger.Identity?.ExpireDate,
                    Surname = currentPassenger.Identity?.Surname ?? "",
                    GivenName = currentPassenger.Identity?.GivenName ?? "",
                    Gender = currentPassenger.Gender ?? EnumGenderType.男,
                    HolderNationality = currentPassenger.Identity?.Nationality ?? "",
                    IdType = currentPassenger.IdType,
                    IssueCountry = currentPassenger.Identity?.IssuingCountry ?? "",
                    Phone = currentPassenger.Mobile,

                };
                // For the 身份证 type with empty name parts, the employee name is split when it
                // is all Chinese. A three-character name gives its first character as Surname and
                // the other two as GivenName.
                if (form.IdType == EnumIDType.身份证 && string.IsNullOrWhiteSpace(form.Surname) && form.EmployeeName.IsAllCN())
                {
                    form.Surname = form.EmployeeName.Substring(0, 1);
                }
                if (form.IdType == EnumIDType.身份证 && string.IsNullOrWhiteSpace(form.GivenName) && form.EmployeeName.IsAllCN())
                {
                    // A one-character name such as "王" gives Surname "王" and an empty GivenName,
                    // because Substring(1, 0) returns an empty string.
                    form.GivenName = form.EmployeeName.Substring(1, form.EmployeeName.Length - 1);
                }
                // The 身份证 type falls back to "CN" for the issue country and nationality when
                // the passenger has none.
                if (form.IdType == EnumIDType.身份证 && string.IsNullOrWhiteSpace(form.IssueCountry))
                {
                    form.IssueCountry = "CN";
                }
                if (form.IdType == EnumIDType.身份证 && string.IsNullOrWhiteSpace(form.HolderNationality))
                {
                    form.HolderNationality = "CN";
                }
                // The passenger's UserId, held in form.Key, selects whose credentials are fetched,
                // alongside the signed-in user's Id.
                var apiCredentialList = await _userApi.GetCredentialsList(userInfo?.Id, form.Key);
                // A failed request leaves no credentials, so another passenger's cannot fill this form.
                credentials = apiCredentialList.Success ? apiCredentialList.Dto.List : new List<DtoUserCredential>();
                // 根据类型筛选证件
                credentialOptions = credentials.Where(q => q.IdType == form.IdType).OrderByDescending(q => q.ExpireDate).Select(q => new ModelSelectOption<Guid?>
                {
                    Title = q.IdNo,
                    SubTitle = "(有效期至" + q.ExpireDate.ToString() + ")",
                    Value = q.Id
                }).ToList();

            }
            else
            {
                // With no passenger a fresh form is started for an outside user, so nothing of a
                // passenger opened earlier (its key, credentials or picker options) is kept.
                currentPassenger = new ModelFlightPassenger();
                form = new ModelPassengerEdit { IsOutUser = true };
                credentials = new List<DtoUserCredential>();
                credentialOptions = new List<ModelSelectOption<Guid?>>();
            }
            // Set after both branches, so a form for an outside user also carries the signed-in
            // user's Id, which mValidSubmit reads with UserId!.Value.
            form.UserId = userInfo?.Id;

        }

        /// <summary>
        /// 证件类型变更
        /// </summary>
        /// <param name="idType"></param>
        private void mIdTypeChange(EnumIDType idType)
        {
            form.IdType = idType;
            // Filters the cached credentials to the new type and sorts them by latest expiry
            // first, so index 0 is the document that expires last.
            List<DtoUserCredential> newCredentials = credentials.Where(q => q.IdType == form.IdType).OrderByDescending(q => q.ExpireDate).ToList();

            // With no match, the credential, number and expiry are cleared, while birth date,
            // gender and phone keep their current values.
            if (newCredentials.Count == 0)
            {
                credentialOptions = new List<ModelSelectOption<Guid?>>();
                form.CredentialId = null;
                form.IdNO = "";
                form.ExpireDate = null;
                if (form.IdType == EnumIDType.身份证)
                {
                    // A name part is refilled from EmployeeName only when it is empty or has no
                    // Chinese. After that, any part that is still not all Chinese is blanked,
                    // because the 身份证 type expects Chinese names.
                    if (form.Surname == "" || !form.Surname.IsContainsCN())
                    {
                        if (!string.IsNullOrWhiteSpace(form.EmployeeName) && form.EmployeeName.IsAllCN())
                        {
                            form.Surname = form.EmployeeName.Substring(0, 1);
                        }
                    }
                    if (form.GivenName == "" || !form.GivenName.IsContainsCN())
                    {
                        // Unlike mInitModel, this needs a name longer than one character before it
                        // fills GivenName. For example, with EmployeeName "张伟", Surname "ZHANG"
                        // and GivenName "WEI" become "张" and "伟". With EmployeeName "Tom", they
                        // stay unchanged here and are blanked by the checks below.
                        if (!string.IsNullOrWhiteSpace(form.EmployeeName) && form.EmployeeName.Length > 1 && form.EmployeeName.IsAllCN())
                        {
                            form.GivenName = form.EmployeeName.Substring(1, form.EmployeeName.Length - 1);
                        }
                    }
                    if (!form.Surname.IsAllCN())
                    {
                        form.Surname = "";
                    }
                    if (!form.GivenName.IsAllCN())
                    {
                        form.GivenName = "";
                    }
                    // Both are forced to "CN" whenever the 身份证 type has no saved credential.
                    // mInitModel only fills them when they are blank.
                    form.HolderNationality = "CN";
                    form.IssueCountry = "CN";
                }
                else
                {
                    // The check runs on the joined name, so Chinese in either part clears both
                    // parts. Non-身份证 types then start with no name.
                    if (StringHelper.IsContainsCN(form.Surname + form.GivenName))
                    {
                        form.Surname = "";
                        form.GivenName = "";
                    }
                }
            }
            else
            {
                // Copies every field of the latest-expiring credential, including the phone, so
                // edits the user made before the type change are overwritten.
                form.CredentialId = newCredentials[0].Id;
                form.IdNO = newCredentials[0].IdNo;
                form.Surname = newCredentials[0].Surname;
                form.GivenName = newCredentials[0].GivenName;
                form.BirthDate = newCredentials[0].BirthDate;
                form.ExpireDate = newCredentials[0].ExpireDate;
                form.Gender = newCredentials[0].Gender;
                form.HolderNationality = newCredentials[0].HolderNationality ?? "";
                form.IssueCountry = newCredentials[0].IssueCountry ?? "";
                form.Phone = newCredentials[0].Phone;
                // The options keep the same expiry-descending order as newCredentials, so the
                // picker lists the selected credential first.
                credentialOptions = newCredentials.Select(q => new ModelSelectOption<Guid?>
                {
                    Title = q.IdNo,
                    SubTitle = "(有效期至" + q.ExpireDate.ToString() + ")",
                    Value = q.Id
                }).ToList();
            }
        }

        /// <summary>
        /// 选择证件变更
        /// </summary>
        /// <param name="credentialId"></param>
        private void mCredentialIdChange(Guid? credentialId = default)
        {
            // Restores the opened passenger's values. A missing Identity gives DateOnly.MinValue
            // for the birth and expiry dates and "CN" for both countries.
            if (credentialId == null)
            {
                form.IdType = this.currentPassenger.IdType;
                form.IdNO = this.currentPassenger.IdNO;
                form.BirthDate = currentPassenger.Identity?.BirthDate ?? DateOnly.MinValue;
                form.Gender = currentPassenger.Gender ?? EnumGenderType.男;
                form.ExpireDate = currentPassenger.Identity?.ExpireDate ?? DateOnly.MinValue;
                form.GivenName = currentPassenger.Identity?.GivenName ?? "";
                form.Surname = currentPassenger.Identity?.Surname ?? "";
                form.HolderNationality = currentPassenger.Identity?.Nationality ?? "CN";
                form.IssueCountry = currentPassenger.Identity?.IssuingCountry ?? "CN";
                form.Phone = currentPassenger.Mobile;
                return;
            }
            // The id is stored before the lookup. An id missing from credentials changes only
            // CredentialId and leaves the other fields as they were.
            form.CredentialId = credentialId.Value;

            DtoUserCredential? newCredential = credentials.Where(q => q.Id == credentialId).FirstOrDefault();
            if (newCredential is not null)
            {
                form.IdType = newCredential.IdType;
                form.IdNO = newCredential.IdNo;
                form.BirthDate = newCredential.BirthDate;
                form.Gender = newCredential.Gender;
                form.ExpireDate = newCredential.ExpireDate;
                form.GivenName = newCredential.GivenName;
                form.Surname = newCredential.Surname;
                form.HolderNationality = newCredential.HolderNationality ?? "";
                form.IssueCountry = newCredential.IssueCountry ?? "";
                form.Phone = newCredential.Phone;
            }


        }

        /// <summary>
        /// 身份证变更
        /// </summary>
        private void mIdNOChange()
        {
            // Only the 身份证 type derives values from the number; other types are left unchanged.
            if (form.IdType == EnumIDType.身份证)
            {
                // The Substring calls below need at least 17 characters, so they rely on IdVerify
                // having accepted the number. Characters 7 to 14 are read as year, month and day,
                // so "19850312" becomes "1985/03/12". The parity of the 17th character (index 16)
                // sets the gender: even gives 女 and odd gives 男.
                if (StringHelper.IdVerify(form.IdNO))
                {
                    //根据身份证计算生日
                    if (DateOnly.TryParse(form.IdNO.Substring(6, 4) + "/" + form.IdNO.Substring(10, 2) + "/" + form.IdNO.Substring(12, 2), out var dt))
                    {
                        // If TryParse fails, BirthDate keeps its previous value, while the gender
                        // below is still set from the 17th character.
                        form.BirthDate = dt;
                    }
                    //根据身份证计算性别
                    form.Gender = int.Parse(form.IdNO.Substring(16, 1)) % 2 == 0 ? EnumGenderType.女 : EnumGenderType.男;
                }
            }
        }

        public List<ModelSelectOption<EnumIDType>> idTypeOptions { get; set; } = new List<ModelSelectOption<EnumIDType>>();
        protected override void OnParametersSet()
        {
            // Rebuilt on every parameter set from all EnumIDType values. Distinct drops repeated
            // values when enum names share a number, and each option's title is the enum name.
            idTypeOptions = Enum.GetValues<EnumIDType>().Distinct().Select(q => new ModelSelectOption<EnumIDType>
            {
                Title = q.ToString(),
                Value = q
            }).ToList();


        }


        private async Task mValidSubmit()
        {
            try
            {
                // The progress circle is hidden in the finally block, so it also closes when a
                // step below throws.
                _popSvc.ShowProgressCircular();
                // Names are uppercased before they are copied into the request, so the saved
                // credential and the form passed to formChanged both hold the uppercased text.
                form.Surname = form.Surname.ToUpper();
                form.GivenName = form.GivenName.ToUpper();
                // BirthDate!.Value and UserId!.Value throw InvalidOperationException when either
                // is null, and that exception leaves the dialog open.
                DtoSetUserCredential cred = new DtoSetUserCredential
                {
                    BirthDate = form.BirthDate!.Value,
                    Surname = form.Surname,
                    IsOutUser = form.IsOutUser,
                    ExpireDate = form.ExpireDate,
                    Gender = form.Gender,
                    GivenName = form.GivenName,
                    HolderNationality = form.HolderNationality,
                    IdNo = form.IdNO,
                    IdType = form.IdType,
                    IssueCountry = form.IssueCountry,
                    Phone = form.Phone,
                    UserId = form.UserId!.Value,
                    Key = form.Key,
                };
                // A null Key gets a fresh Guid for this request only, and form.Key stays null.
                if (form.Key == null) cred.Key = Guid.NewGuid();
                Guid? credentialId = null;
                if (form?.UserId != null)
                {
                    // A null CredentialId is passed as it is. The returned Dto is taken as the
                    // saved credential id only when Success is true.
                    var apiSetRes = await _userApi.SetCredential(form.CredentialId, cred);
                    if (apiSetRes.Success)
                    {
                        credentialId = apiSetRes.Dto;
                    }

                }
                // When there is no id, nothing closes and no message is shown here, so the dialog
                // stays open with the entries intact.
                if (credentialId != null)
                {

                    // The order matters: close, hand the saved form to formChanged, replace form
                    // so the next edit starts empty, refresh the parent, then select the passenger
                    // through the returned credential id.
                    this.dialog = false;
                    await this.formChanged.InvokeAsync(form);
                    this.form = new ModelPassengerEdit();
                    await this.OnRefresh.InvokeAsync();
                    await this.SelectNewPassenger.InvokeAsync(credentialId.Value);
                }
                this.StateHasChanged();
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }
        }
        /// <summary>
        /// An invalid submit only shows a toast. The field messages come from the ValidationMessage
        /// components.
        /// </summary>
        private async Task mInvalidSubmit()
        {
            await _popSvc.ShowToast("表单验证失败");
        }
        /// <summary>
        /// 搜索证件
        /// </summary>
        [Parameter] public EventCallback<MouseEventArgs> researchCredentials { get; set; }
        /// <summary>
        /// 选择新旅客
        /// </summary>
        [Parameter] public EventCallback<Guid> SelectNewPassenger { get; set; }
        /// <summary>
        /// 刷新
        /// </summary>
        [Parameter] public EventCallback OnRefresh { get; set; }



        /// <summary>
        /// The handle returned by RegisterLocationChangingHandler. Disposing it unregisters the
        /// handler.
        /// </summary>
        private IDisposable? registration;

        /// <summary>
        /// The handler is registered only on the first render, so each component instance adds it
        /// once.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }

        }

        /// <summary>
        /// Does nothing when the dialog is closed. When it is open, it closes the dialog and
        /// cancels the navigation only if PreferencesHelper returns a non-blank value for the TOKEN
        /// key; otherwise navigation goes ahead with the dialog closed.
        /// </summary>
        private ValueTask OnLocationChanging(LocationChangingContext context)
        {

            if (dialog)
            {
                dialog = false;




                if (!string.IsNullOrWhiteSpace(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN))
                    )
                {
                    context.PreventNavigation();
                }
                StateHasChanged();
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Unregisters the navigation handler. Nothing happens when the component was disposed
        /// before its first render.
        /// </summary>
        public void Dispose() => registration?.Dispose();


    }
}

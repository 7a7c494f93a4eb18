/*
 * Shows a fullscreen dialog in which the signed-in user creates, edits or deletes one identity
 * credential, with all markup built by hand through RenderTreeBuilder. A parent holds a reference
 * and calls mOpen, which either starts a blank external-user credential or loads one through
 * UserApi.GetCredential, copies it into the shared form model and shows the dialog. The render
 * methods read form on each render, and the field callbacks write straight back into it, while
 * mIdNOChange derives birth date and gender from an ID-card number whenever the number changes. A
 * valid EditForm submit sends the model through UserApi.SetCredential and raises formChanged; the
 * delete button confirms, calls UserApi.DeleteCredential and raises DeleteChanged. userInfo,
 * loaded in OnParametersSetAsync, must be present before mOpen runs so that UserId gets set.
 */
using System.Linq.Expressions;
using BlazorComponent;
using ClientApi.Config;
using Commom;
using MiroNex.Basic;
using SyveNo.Components.Shared.Form;
using SyveNo.Models;
using SyveNo.Services;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shares.Dtos.Client;
using Shares.Enums;

namespace SyveNo.Components.Pages.Me.Com
{
    [Authorize]
    public class ComDialogCredential : ComponentBase
    {
        #region 属性
        /// <summary>
        /// Raised after a save returned an id, with the edited form instance itself as the
        /// argument, so the parent receives the same object the dialog was bound to.
        /// </summary>
        [Parameter]
        public EventCallback<ModelUserCredential> formChanged { get; set; }

        /// <summary>
        /// Raised after the server confirmed a deletion; the callback is untyped, and mDelete
        /// passes the form as its argument.
        /// </summary>
        [Parameter]
        public EventCallback DeleteChanged { get; set; }

        /// <summary>
        /// Null until the first mOpen; a call with no id, or one whose fetch succeeds, replaces it
        /// with a new instance, and every input writes into it directly.
        /// </summary>
        ModelUserCredential form { get; set; }

        /// <summary>
        /// Visibility flag bound to the MDialog; mOpen sets it true, while the back button, the
        /// dialog's own ValueChanged, a successful save and a successful delete set it false.
        /// </summary>
        bool dialog;

        [Inject]
        IPopupService _popSvc { get; set; }
        [Inject]
        NavigationManager _navManager { get; set; }
        [Inject]
        UserService _userSvc { get; set; }
        [Inject]
        RegionApi _regionApi { get; set; }
        [Inject]
        UserApi _userApi { get; set; }

        /// <summary>
        /// Signed-in user's info, refreshed each time parameters are set and read by mOpen for
        /// UserId.
        /// </summary>
        ModelUserInfo userInfo;
        #endregion

        #region 布局
        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match frames between renders;
        /// helper methods take a base number and add offsets to it, so each call site keeps its own
        /// block of numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MDialog>(0);
            builder.AddComponentParameter(1, "Fullscreen", true);
            builder.AddComponentParameter(2, "Transition", "dialog-bottom-transition");
            builder.AddComponentParameter(3, "Value", dialog);
            // Creating callbacks with this as receiver makes the component re-render after each
            // handler, which is how conditional fields and labels follow changes to form.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { dialog = value; }));
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                // Before the first mOpen the dialog has no content; the nested builders below
                // dereference form without checks, so this guard must stay ahead of them.
                if (form == null)
                {
                    return;
                }

                dialogBuilder.OpenComponent<MCard>(6);
                dialogBuilder.AddComponentParameter(7, "Color", "#ffffff");
                dialogBuilder.AddComponentParameter(8, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    BuildAppBar(cardBuilder);
                    BuildEditForm(cardBuilder);
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        void BuildAppBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MAppBar>(9);
            builder.AddComponentParameter(10, "Light", true);
            builder.AddComponentParameter(11, "Color", "#f3f3f3");
            builder.AddComponentParameter(12, "Dense", true);
            builder.AddComponentParameter(13, "Elevation", (StringNumber)0);
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(barBuilder =>
            {
                barBuilder.OpenComponent<MButton>(15);
                barBuilder.AddComponentParameter(16, "Icon", true);
                barBuilder.AddComponentParameter(17, "Light", true);
                // Closes without saving; edits already written into form stay there until the next
                // mOpen replaces it.
                barBuilder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { dialog = false; }));
                barBuilder.AddComponentParameter(19, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MIcon>(20);
                    buttonBuilder.AddComponentParameter(21, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(22, "mdi-chevron-left")));
                    buttonBuilder.CloseComponent();
                }));
                barBuilder.CloseComponent();

                barBuilder.OpenComponent<MSpacer>(24);
                barBuilder.CloseComponent();

                barBuilder.OpenComponent<MToolbarTitle>(26);
                barBuilder.AddComponentParameter(27, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    // External users show form.Name, internal ones the linked InternalUser's name,
                    // which renders blank when InternalUser is null.
                    if (form.IsOutUser)
                    {
                        titleBuilder.AddContent(28, form.Name);
                    }
                    else
                    {
                        titleBuilder.AddContent(29, form.InternalUser?.Name);
                    }
                }));
                barBuilder.CloseComponent();

                barBuilder.OpenComponent<MSpacer>(31);
                barBuilder.CloseComponent();

                barBuilder.OpenComponent<MButton>(33);
                barBuilder.AddComponentParameter(34, "Icon", true);
                barBuilder.AddComponentParameter(35, "Light", true);
                barBuilder.AddComponentParameter(36, "Color", "orange");
                barBuilder.AddComponentParameter(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mDelete));
                barBuilder.AddComponentParameter(38, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MIcon>(39);
                    buttonBuilder.AddComponentParameter(40, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(41, "mdi-delete-circle-outline")));
                    buttonBuilder.CloseComponent();
                }));
                barBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        void BuildEditForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(43);
            builder.AddComponentParameter(44, "Model", form);
            // mValidSubmit runs only when the DataAnnotationsValidator below finds no errors on
            // form.
            builder.AddComponentParameter(45, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, mValidSubmit));
            // Validation messages inside the fields pick up the EditContext as a cascading value
            // and locate their field through the expression given to them.
            builder.AddComponentParameter(46, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(47);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MMain>(49);
                formBuilder.AddComponentParameter(50, "Style", "height: calc(100vh - 84px); padding: 0;overflow-y: auto;");
                formBuilder.AddComponentParameter(51, "ChildContent", (RenderFragment)(mainBuilder =>
                {
                    mainBuilder.OpenComponent<MContainer>(52);
                    // BuildFields is passed as a method group, so it runs on each render of the
                    // container and reads the current form.
                    mainBuilder.AddComponentParameter(53, "ChildContent", (RenderFragment)BuildFields);
                    mainBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MFooter>(178);
                formBuilder.AddComponentParameter(179, "App", true);
                formBuilder.AddComponentParameter(180, "ChildContent", (RenderFragment)(footerBuilder =>
                {
                    footerBuilder.OpenComponent<MButton>(181);
                    footerBuilder.AddComponentParameter(182, "Color", "primary");
                    // A submit button makes the EditForm validate and then call OnValidSubmit.
                    footerBuilder.AddComponentParameter(183, "type", "submit");
                    footerBuilder.AddComponentParameter(184, "Rounded", true);
                    footerBuilder.AddComponentParameter(185, "Dark", true);
                    footerBuilder.AddComponentParameter(186, "Block", true);
                    footerBuilder.AddComponentParameter(187, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(188, "确定并保存")));
                    footerBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        void BuildFields(RenderTreeBuilder builder)
        {
            // Only internal users see the employee-number row, as plain text that cannot be
            // edited; Username is filled from InternalUser.UserName in mOpen.
            if (!form.IsOutUser)
            {
                builder.OpenComponent<SFormRow>(54);
                builder.AddComponentParameter(55, "label", "工号");
                builder.AddComponentParameter(56, "required", true);
                builder.AddComponentParameter(57, "ChildContent", (RenderFragment)(rowBuilder => rowBuilder.AddContent(58, form.Username)));
                builder.CloseComponent();
            }

            builder.OpenComponent<SIdTypeBottomSelect>(59);
            builder.AddComponentParameter(60, "label", "证件类型");
            builder.AddComponentParameter(61, "placeholder", "请选择证件类型");
            builder.AddComponentParameter(62, "required", true);
            builder.AddComponentParameter(63, "value", form.IdType);
            // Changing the type only stores it; the re-render then swaps the name labels and shows
            // or hides the block of fields below, and birth date and gender are not derived again
            // until the number changes.
            builder.AddComponentParameter(64, "valueChanged", EventCallback.Factory.Create<EnumIDType>(this, e => mIdTypeChange(e)));
            builder.AddComponentParameter(65, "ChildContent", (RenderFragment)(selectBuilder => AddValidationMessage(selectBuilder, 66, () => form.IdType)));
            builder.CloseComponent();

            builder.OpenComponent<SFormRow>(69);
            builder.AddComponentParameter(70, "label", "证件姓名");
            builder.AddComponentParameter(71, "required", true);
            builder.AddComponentParameter(72, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<MRow>(73);
                rowBuilder.AddComponentParameter(74, "ChildContent", (RenderFragment)(mRowBuilder =>
                {
                    mRowBuilder.OpenComponent<MCol>(75);
                    // Labels ask for a Chinese name for EnumIDType.身份证 and an English one for
                    // every other type; the same Surname and GivenName properties hold both.
                    mRowBuilder.AddComponentParameter(76, "ChildContent", (RenderFragment)(colBuilder =>
                        AddInputText(colBuilder, 77,
                            form.IdType == EnumIDType.身份证 ? "中文姓" : "英文姓/Surname",
                            null,
                            form.Surname,
                            value => { form.Surname = value; },
                            () => form.Surname)));
                    mRowBuilder.CloseComponent();

                    mRowBuilder.OpenComponent<MCol>(86);
                    mRowBuilder.AddComponentParameter(87, "ChildContent", (RenderFragment)(colBuilder =>
                        AddInputText(colBuilder, 88,
                            form.IdType == EnumIDType.身份证 ? "中文名" : "英文名/GivenName",
                            null,
                            form.GivenName,
                            value => { form.GivenName = value; },
                            () => form.GivenName)));
                    mRowBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SFormRow>(97);
            builder.AddComponentParameter(98, "label", "证件号码");
            builder.AddComponentParameter(99, "required", true);
            builder.AddComponentParameter(100, "ChildContent", (RenderFragment)(rowBuilder =>
                AddInputText(rowBuilder, 101,
                    "请输入证件号码",
                    "18",
                    form.IdNO,
                    e =>
                    {
                        // The number is stored first because mIdNOChange reads form.IdNO.
                        form.IdNO = e;
                        mIdNOChange();
                    },
                    () => form.IdNO)));
            builder.CloseComponent();

            // For ID cards these fields stay hidden; birth date and gender are then filled only by
            // mIdNOChange, and nationality, issue country and expiry keep whatever they already
            // held.
            if (form.IdType != EnumIDType.身份证)
            {
                builder.OpenComponent<SNationalityBottomSelect>(110);
                builder.AddComponentParameter(111, "label", "国家/地区");
                builder.AddComponentParameter(112, "placeholder", "请选择国家/地区");
                builder.AddComponentParameter(113, "required", true);
                builder.AddComponentParameter(114, "value", form.HolderNationality);
                builder.AddComponentParameter(115, "valueChanged", EventCallback.Factory.Create<string>(this, e =>
                {
                    // Picking a nationality also sets the issue country to the same value, so a
                    // different issue country has to be chosen after the nationality.
                    form.HolderNationality = e;
                    form.IssueCountry = e;
                }));
                builder.AddComponentParameter(116, "ChildContent", (RenderFragment)(selectBuilder => AddValidationMessage(selectBuilder, 117, () => form.HolderNationality)));
                builder.CloseComponent();

                builder.OpenComponent<SNationalityBottomSelect>(120);
                builder.AddComponentParameter(121, "label", "签发国/地区");
                builder.AddComponentParameter(122, "placeholder", "请选择签发地/地区");
                builder.AddComponentParameter(123, "required", true);
                builder.AddComponentParameter(124, "value", form.IssueCountry);
                builder.AddComponentParameter(125, "valueChanged", EventCallback.Factory.Create<string>(this, value => { form.IssueCountry = value; }));
                builder.AddComponentParameter(126, "ChildContent", (RenderFragment)(selectBuilder => AddValidationMessage(selectBuilder, 127, () => form.IssueCountry)));
                builder.CloseComponent();

                builder.OpenComponent<SDatePicker>(129);
                builder.AddComponentParameter(130, "label", "证件有效期");
                builder.AddComponentParameter(131, "required", true);
                // Ranges are computed from the local clock on each render: expiry defaults to one
                // year ahead and may lie from five years back to twenty years ahead.
                builder.AddComponentParameter(132, "defaultValue", DateOnly.FromDateTime(DateTime.Now.AddYears(1)));
                builder.AddComponentParameter(133, "placeholder", "请选择证件有效期");
                builder.AddComponentParameter(134, "min", DateOnly.FromDateTime(DateTime.Now.AddYears(-5)));
                builder.AddComponentParameter(135, "max", DateOnly.FromDateTime(DateTime.Now.AddYears(20)));
                builder.AddComponentParameter(136, "value", form.ExpireDate);
                builder.AddComponentParameter(137, "valueChanged", EventCallback.Factory.Create<DateOnly?>(this, value => { form.ExpireDate = value; }));
                builder.AddComponentParameter(138, "ChildContent", (RenderFragment)(pickerBuilder => AddValidationMessage(pickerBuilder, 139, () => form.ExpireDate)));
                builder.CloseComponent();

                builder.OpenComponent<SDatePicker>(142);
                builder.AddComponentParameter(143, "label", "出生日期");
                builder.AddComponentParameter(144, "required", true);
                // Birth date defaults to thirty years ago and is limited to the last hundred years
                // up to today.
                builder.AddComponentParameter(145, "defaultValue", DateOnly.FromDateTime(DateTime.Now.AddYears(-30)));
                builder.AddComponentParameter(146, "placeholder", "请选择出生日期");
                builder.AddComponentParameter(147, "min", DateOnly.FromDateTime(DateTime.Now.AddYears(-100)));
                builder.AddComponentParameter(148, "max", DateOnly.FromDateTime(DateTime.Now));
                builder.AddComponentParameter(149, "value", form.BirthDate);
                builder.AddComponentParameter(150, "valueChanged", EventCallback.Factory.Create<DateOnly?>(this, value => { form.BirthDate = value; }));
                builder.AddComponentParameter(151, "ChildContent", (RenderFragment)(pickerBuilder => AddValidationMessage(pickerBuilder, 152, () => form.BirthDate)));
                builder.CloseComponent();

                builder.OpenComponent<SGenderBottomSelect>(155);
                builder.AddComponentParameter(156, "label", "性别");
                builder.AddComponentParameter(157, "placeholder", "请选择性别");
                builder.AddComponentParameter(158, "required", true);
                builder.AddComponentParameter(159, "value", form.Gender);
                builder.AddComponentParameter(160, "valueChanged", EventCallback.Factory.Create<EnumGenderType>(this, value => { form.Gender = value; }));
                builder.AddComponentParameter(161, "ChildContent", (RenderFragment)(selectBuilder => AddValidationMessage(selectBuilder, 162, () => form.Gender)));
                builder.CloseComponent();
            }

            builder.OpenComponent<SFormRow>(164);
            builder.AddComponentParameter(165, "label", "联系手机");
            builder.AddComponentParameter(166, "required", true);
            builder.AddComponentParameter(167, "ChildContent", (RenderFragment)(rowBuilder =>
                AddInputText(rowBuilder, 168,
                    "请输入联系手机",
                    "11",
                    form.Phone,
                    value => { form.Phone = value; },
                    () => form.Phone)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses eight sequence numbers from sequence: for 77 that is InputText at 77, placeholder
        /// 78, max 79, Value 80, ValueChanged 81, ValueExpression 82, then ValidationMessage at 83
        /// with For at 84, which is why the next caller starts at 86.
        /// </summary>
        void AddInputText(RenderTreeBuilder builder, int sequence, string placeholder, string max, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<InputText>(sequence);
            builder.AddComponentParameter(sequence + 1, "placeholder", placeholder);
            // max is added only when given, as an extra attribute on the input; the skipped number
            // just leaves a gap, which the diff accepts because the numbers stay fixed.
            if (max != null)
            {
                builder.AddComponentParameter(sequence + 2, "max", max);
            }
            builder.AddComponentParameter(sequence + 3, "Value", value);
            builder.AddComponentParameter(sequence + 4, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            // InputText requires ValueExpression to identify its field in the EditContext, and the
            // same expression feeds the ValidationMessage so both refer to one field.
            builder.AddComponentParameter(sequence + 5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            AddValidationMessage(builder, sequence + 6, valueExpression);
        }

        /// <summary>
        /// Takes two sequence numbers, sequence and sequence + 1; for 66 that is 66 and 67, and the
        /// next caller starts at 69.
        /// </summary>
        static void AddValidationMessage<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> field)
        {
            builder.OpenComponent<ValidationMessage<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "For", field);
            builder.CloseComponent();
        }
        #endregion

        protected override async Task OnParametersSetAsync()
        {
            // Runs each time parameters are set, so userInfo is fetched again on every parent
            // render that passes parameters.
            userInfo = await _userSvc.GetUserInfo(false);
        }

        #region 事件       
        public async Task mOpen(Guid? id = null)
        {
            // New credentials from this branch are always external users with a fresh Key and no
            // Id, so the title uses form.Name and the employee-number row is hidden.
            if (id == null)
            {
                form = new ModelUserCredential();
                form.UserId = userInfo?.Id;
                form.IsOutUser = true;
                form.Key = Guid.NewGuid();

            }
            else
            {
                var res = await _userApi.GetCredential(id.Value);
                // On a failed call or an empty Dto, form keeps its earlier value, which is null on
                // a first open, and the dialog still opens.
                if (res.Success && res.Dto != null)
                {
                    var data = res.Dto;
                    form = new ModelUserCredential();
                    form.Surname = data.Surname;
                    form.IsOutUser = data.IsOutUser;
                    form.BirthDate = data.BirthDate;
                    form.ExpireDate = data.ExpireDate;
                    form.Gender = data.Gender;
                    form.GivenName = data.GivenName;
                    // A null nationality or issue country becomes an empty string before being
                    // bound to the selects.
                    form.HolderNationality = data.HolderNationality ?? "";
                    form.Id = data.Id;
                    form.IdNO = data.IdNo;
                    form.IdType = data.IdType;
                    form.InternalUser = data.InternalUser;
                    form.IssueCountry = data.IssueCountry ?? "";
                    form.Key = data.Key;
                    form.Phone = data.Phone;
                    // The credential stays the signed-in user's, as a new one is.
                    form.UserId = userInfo?.Id;
                    form.Username = data?.InternalUser?.UserName ?? "";
                }
            }

            // mOpen is called from outside the component's own events, so nothing re-renders it
            // automatically; StateHasChanged makes the dialog appear with the new form.
            dialog = true;
            StateHasChanged();
        }
        /// <summary>
        ///  idType  发生改变
        /// </summary>
        /// <param name="idType"></param>
        void mIdTypeChange(EnumIDType idType)
        {
            // Guards against calls that arrive before mOpen has created a form.
            if (form != null)
            {
                form.IdType = idType;
            }
        }

        /// <summary>
        ///  idno 发生改变
        /// </summary>
        void mIdNOChange()
        {
            // Runs only for EnumIDType.身份证 and only when StringHelper.IdVerify accepts the number;
            // otherwise birth date and gender stay as they were.
            if (form != null && form.IdType == EnumIDType.身份证 && Common.StringHelper.IdVerify(form.IdNO))
            {
                // Characters at index 6 to 13 are read as year, month and day: 19900115 becomes
                // 1990/01/15; if DateOnly.TryParse fails, BirthDate is left unchanged while gender
                // is still set.
                if (DateOnly.TryParse(form.IdNO.Substring(6, 4) + "/" + form.IdNO.Substring(10, 2) + "/" + form.IdNO.Substring(12, 2), out DateOnly birthDate))
                {
                    form.BirthDate = birthDate;
                }
                // The character at index 16 decides gender by parity: 3 is odd and gives 男, 4 is
                // even and gives 女; int.Parse needs a digit at that position.
                if (int.Parse(form.IdNO.Substring(16, 1)) % 2 == 0)
                {
                    form.Gender = EnumGenderType.女;
                }
                else
                {
                    form.Gender = EnumGenderType.男;
                }
            }
        }

        async Task mValidSubmit()
        {
            // Submit does nothing when no form is loaded.
            if (form != null)
            {
                try
                {
                    // The progress indicator is hidden in the finally block on every path,
                    // including when SetCredential or a Value access below throws.
                    _popSvc.ShowProgressCircular();
                    // Passport names are uppercased in place on form itself, so the fields show
                    // the uppercase text even if the save then fails.
                    if (form.IdType == EnumIDType.护照)
                    {
                        form.Surname = form.Surname.ToUpper();
                        form.GivenName = form.GivenName.ToUpper();
                    }

                    DtoSetUserCredential data = new DtoSetUserCredential();
                    // BirthDate.Value throws when no date was picked or derived, as for an ID card
                    // whose number never passed IdVerify.
                    data.BirthDate = form.BirthDate.Value;
                    data.Surname = form.Surname;
                    data.ExpireDate = form.ExpireDate;
                    data.Gender = form.Gender;
                    data.GivenName = form.GivenName;
                    data.HolderNationality = form.HolderNationality;
                    data.IdNo = form.IdNO;
                    data.IdType = form.IdType;
                    data.IsOutUser = form.IsOutUser;
                    data.IssueCountry = form.IssueCountry;
                    data.Key = form.Key;
                    // A missing phone is sent as an empty string.
                    data.Phone = form.Phone ?? "";
                    // UserId.Value throws when mOpen ran before userInfo was loaded and left
                    // UserId null.
                    data.UserId = form.UserId.Value;

                    Guid? guid;
                    // form.Id is null for a new credential and set for an edited one; a non-null
                    // Dto is taken as success.
                    var res = await _userApi.SetCredential(form.Id, data);
                    guid = res.Dto;
                    // When the call returns no id, the dialog stays open and formChanged is not
                    // raised.
                    if (guid != null)
                    {
                        dialog = false;
                        await formChanged.InvokeAsync(form);
                    }
                    StateHasChanged();
                }
                finally
                {
                    _popSvc.HideProgressCircular();
                }
            }
        }

        /// <summary>
        /// Returns a Task, so the click callback awaits it and renders the closed dialog afterwards.
        /// All exceptions are caught inside and shown as a toast, so none escape to the caller.
        /// </summary>
        async Task mDelete()
        {
            try
            {
                if (await _popSvc.ConfirmAsync(param =>
                {
                    param.Title = "删除确认";
                    param.Content = "您确认要删除该证件信息吗？";
                    param.OkText = "确定";
                    param.CancelText = "放弃";
                }))
                {
                    // The progress indicator is shown only after confirmation, yet the finally
                    // block hides it on every path, including cancel.
                    _popSvc.ShowProgressCircular();
                    // A credential that was never saved has no Id, so confirming only closes the
                    // confirmation and the dialog remains open.
                    if (form?.Id != null)
                    {
                        DtoRes<bool> res = await _userApi.DeleteCredential(form.Id.Value);
                        // The dialog closes and the parent is told only when the call succeeded
                        // and its Dto is true.
                        if (res.Success && res.Dto)
                        {
                            dialog = false;
                            await DeleteChanged.InvokeAsync(form);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The toast comes from the .NET MAUI Community Toolkit and is shown briefly with a
                // text size of 14.
                await CommunityToolkit.Maui.Alerts.Toast.Make(ex.Message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }
        }
        #endregion
    }
}

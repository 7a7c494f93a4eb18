/*
 * Login page that collects an employee number, an enterprise code, a password and a picture code,
 * finds the enterprise's service domains, and exchanges the credentials for a token. When
 * parameters are set it restores the last user name and enterprise code from local storage, looks
 * up the domains if none are known yet, and then asks the upgrade dialog to check for a new
 * version. ClientCodeChange, CheckClientCode and mNewVerifyImg share loginForm and clientInfo: the
 * picture-code URL can only be built once clientInfo.ServiceDomain is set, and each new sign
 * clears the previous answer. mLogin validates the form, requires agreement, looks up the code
 * again, rejects locally recorded destroyed accounts, RSA-encrypts the password with a server key,
 * stores the token, refreshes user and auth state and goes to "/". After the first render a
 * location-changing handler cancels any navigation whose target is not "/", and Dispose removes
 * it.
 */
using Blazored.LocalStorage;
using BlazorComponent;
using ClientApi;
using ClientApi.Basic;
using Common;
using MiroNex.Basic;
using SyveNo.Components.Shared;
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Shares.Dtos.Client;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using Masa.Blazor;

namespace SyveNo.Components.Pages;

/// <summary>
/// AllowAnonymous takes precedence over Authorize in ASP.NET Core authorization, so this route is
/// reachable without a signed-in user.
/// </summary>
[Authorize]
[AllowAnonymous]
[Route("/login")]
public class Login : ComponentBase, IDisposable
{
    /// <summary>
    /// Holds the "username", "clientcode" and "DestoryAccounts" keys that this page reads, and the
    /// first two that it writes after a successful login.
    /// </summary>
    [Inject] ILocalStorageService _localStorage { get; set; } = null!;
    [Inject] Settings _settings { get; set; } = null!;

    [Inject] IPopupService _popSvc { get; set; } = null!;
    [Inject] IServiceProvider _serviceProvider { get; set; } = null!;
    /// <summary>
    /// Shared client state: its ServiceDomain decides whether the picture code is shown and where
    /// its URL points, and CheckClientCode overwrites and persists its domain fields.
    /// </summary>
    [Inject] ClientInfo clientInfo { get; set; } = null!;

    [Inject] IConfiguration Configuration { get; set; } = null!;
    [Inject] EnvironmentApi _envApi { get; set; } = null!;
    [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
    [Inject] NavigationManager _navManager { get; set; } = null!;
    bool showPassword;
    /// <summary>
    /// Set from refForm.Validate() at the start of each mLogin call.
    /// </summary>
    bool _valid = false; //校验状态

    //参数
    GetTokenModel loginForm = new GetTokenModel();
    /// <summary>
    /// Stays empty until mNewVerifyImg runs with a known ServiceDomain.
    /// </summary>
    string verifyCodeUrl = "";
    /// <summary>
    /// Captured during rendering, so it is null until the first render has finished.
    /// </summary>
    Masa.Blazor.MForm refForm;
    DialogArticle refDialogArticle;
    /// <summary>
    /// Used in OnParametersSetAsync for the version check, which needs the reference captured by
    /// the first render.
    /// </summary>
    ComDialogUpgrade refComDialogUpgrade;
    /// <summary>
    /// The user-name and enterprise-code row renders only while this equals 0.
    /// </summary>
    StringNumber tab;
    /// <summary>
    /// Bound to the submit button's Loading state.
    /// </summary>
    bool submitLoading;

    /// <summary>
    /// Renders the card: a single "account login" tab, the form fields bound to loginForm, the
    /// submit button and the privacy checkbox, followed by the footer, the article dialog and the
    /// upgrade dialog. The sequence numbers are fixed per position so that Blazor's diff matches
    /// frames between renders.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Masa.Blazor.MApp>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Masa.Blazor.MMain>(2);
            __builder2.AddComponentParameter(3, "Class", "main-dmblue-bg");
            __builder2.AddComponentParameter(4, "Style", "display:flex; align-items:center;");
            __builder2.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(6, "div");
                __builder3.AddAttribute(7, "style", "background:#fff; border-radius:30px; border:1px solid #fff;  padding-bottom:30px;margin:0 20px 0px 20px;");
                __builder3.OpenComponent<Masa.Blazor.MContainer>(8);
                __builder3.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<Masa.Blazor.MTabs>(10);
                    __builder4.AddComponentParameter(11, "Centered", true);
                    __builder4.AddComponentParameter(12, "Value", tab);
                    // Writes the selected tab back into tab, which decides whether the user-name
                    // row renders.
                    __builder4.AddComponentParameter(13, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::BlazorComponent.StringNumber>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => tab = __value, tab)));
                    __builder4.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.OpenComponent<Masa.Blazor.MTab>(15);
                        __builder5.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddMarkupContent(17, "\r\n            账号登录\r\n          ");
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(18, "\r\n        ");
                    __builder4.OpenComponent<Masa.Blazor.MForm>(19);
                    __builder4.AddComponentParameter(20, "Model", loginForm);
                    __builder4.AddComponentParameter(21, "EnableValidation", true);
                    __builder4.AddComponentParameter(22, "Class", "mt-5");
                    // The form calls mLogin only when its validation passes and mInvalidLogin
                    // otherwise; mLogin still validates again through refForm.
                    __builder4.AddComponentParameter(23, "OnValidSubmit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, mLogin));
                    __builder4.AddComponentParameter(24, "OnInvalidSubmit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, mInvalidLogin));
                    __builder4.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<BlazorComponent.FormContext>)((context) => (__builder5) => {
                        if (tab == 0)
                        {
                            __builder5.OpenComponent<Masa.Blazor.MRow>(26);
                            __builder5.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Masa.Blazor.MCol>(28);
                                // Inside this branch tab is 0, so this column is 7 wide, and with
                                // the 5-wide enterprise-code column it fills the 12-column row.
                                __builder6.AddComponentParameter(29, "Cols", (StringNumber)(tab == 0 ? 7 : 12));
                                __builder6.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    // Employee number, two-way bound to loginForm.userName and
                                    // styled lower case; the destroyed-account check in mLogin
                                    // compares against the lower-cased value.
                                    __Blazor.SyveNo.Components.Pages.Login.TypeInference.CreateMTextField_0(__builder7, 31, 32, true, 33, true, 34, true, 35, "工号", 36, "请输入工号", 37, true, 38, "MTextFieldLowerCase", 39, loginForm.userName, 40, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => loginForm.userName = __value, loginForm.userName)), 41, () => loginForm.userName);
                                }
                                ));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(42, "\r\n\r\n              ");
                                __builder6.OpenComponent<Masa.Blazor.MCol>(43);
                                __builder6.AddComponentParameter(44, "Cols", (StringNumber)5);
                                __builder6.AddAttribute(45, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    // The value is not bound two-way: each change goes through
                                    // ClientCodeChange, which stores it, looks up the domains and
                                    // makes a new picture code. The upper-case style matches the
                                    // ToUpper comparison in mLogin.
                                    __Blazor.SyveNo.Components.Pages.Login.TypeInference.CreateMTextField_1(__builder7, 46, 47, loginForm.clientCode, 48, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, async (e) =>
                                    {
                                        await ClientCodeChange(e);
                                    }
                                    ), 49, true, 50, true, 51, "企业编号", 52, "企业编号", 53, true, 54, "MTextFieldUpperCase");
                                }
                                ));
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        // The eye icon toggles showPassword, which switches the field between plain text
                        // and password input.
                        __Blazor.SyveNo.Components.Pages.Login.TypeInference.CreateMTextField_2(__builder5, 55, 56, showPassword ? "text" : "password", 57, true, 58, true, 59, "密码", 60, true, 61, "请输入密码", 62, true, 63, showPassword ? "mdi-eye" : "mdi-eye-off", 64, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => showPassword = !showPassword), 65, loginForm.passWord, 66, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => loginForm.passWord = __value, loginForm.passWord)), 67, () => loginForm.passWord, 68, (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddMarkupContent(69, ">");
                        }
                        ));
                        __builder5.AddMarkupContent(70, "\r\n                    ");
                        // Until a service domain is known, the hint asks for a correct enterprise
                        // code. Once known, it asks for the picture code; HideControl hides the
                        // number spinner.
                        __Blazor.SyveNo.Components.Pages.Login.TypeInference.CreateMTextField_3(__builder5, 71, 72, string.IsNullOrWhiteSpace(clientInfo.ServiceDomain) ? "请先输入正确的企业编号" : "请输入验证码", 73, true, 74, true, 75, "number", 76, "验证码", 77, true, 78, true, 79, (global::System.Action<BlazorComponent.TextFieldNumberProperty>)(prop =>
                        {
                            prop.HideControl = true;
                        }
                        ), 80, loginForm.verifyCode, 81, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => loginForm.verifyCode = __value, loginForm.verifyCode)), 82, () => loginForm.verifyCode, 83, (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            // The image needs ServiceDomain to build its URL, so it renders only
                            // once the domain has been found. Clicking it calls mNewVerifyImg for
                            // a fresh sign and picture.
                            if (!string.IsNullOrWhiteSpace(clientInfo.ServiceDomain))
                            {
                                __builder6.OpenComponent<Masa.Blazor.MImage>(84);
                                __builder6.AddComponentParameter(85, "Width", (StringNumber)100);
                                __builder6.AddComponentParameter(86, "Height", (StringNumber)30);
                                __builder6.AddComponentParameter(87, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, mNewVerifyImg));
                                __builder6.AddComponentParameter(88, "Src", verifyCodeUrl);
                                __builder6.AddComponentParameter(89, "LazySrc", "https://picsum.photos/id/11/100/60");
                                __builder6.AddComponentParameter(90, "Style", "margin-top:-2px;");
                                __builder6.AddAttribute(91, "PlaceholderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<Masa.Blazor.MRow>(92);
                                    __builder7.AddComponentParameter(93, "Class", "fill-height ma-0");
                                    __builder7.AddComponentParameter(94, "Align", (StringEnum<AlignTypes>)AlignTypes.Center);
                                    __builder7.AddComponentParameter(95, "Justify", (StringEnum<JustifyTypes>)JustifyTypes.Center);
                                    __builder7.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                        __builder8.OpenComponent<Masa.Blazor.MProgressCircular>(97);
                                        __builder8.AddComponentParameter(98, "Indeterminate", true);
                                        __builder8.CloseComponent();
                                    }
                                    ));
                                    __builder7.CloseComponent();
                                }
                                ));
                                __builder6.CloseComponent();
                            }
                        }
                        ));
                        __builder5.AddMarkupContent(99, "\r\n\r\n          ");
                        // Type submit hands the click to the form, which picks OnValidSubmit or
                        // OnInvalidSubmit.
                        __builder5.OpenComponent<Masa.Blazor.MButton>(100);
                        __builder5.AddComponentParameter(101, "Block", true);
                        __builder5.AddComponentParameter(102, "Dark", true);
                        __builder5.AddComponentParameter(103, "Rounded", true);
                        __builder5.AddComponentParameter(104, "Color", "primary");
                        __builder5.AddComponentParameter(105, "Type", "submit");
                        __builder5.AddComponentParameter(106, "Loading", submitLoading);
                        __builder5.AddAttribute(107, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddMarkupContent(108, "登录");
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(109, "\r\n          ");
                        // Bound to loginForm.Agree; mLogin refuses to continue while it is false.
                        __builder5.OpenComponent<SyveNo.Components.Shared.Form.SCheck>(110);
                        __builder5.AddComponentParameter(111, "Class", "mt-10");
                        __builder5.AddComponentParameter(112, "value", loginForm.Agree);
                        __builder5.AddComponentParameter(113, "valueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => loginForm.Agree = __value, loginForm.Agree)));
                        __builder5.AddAttribute(114, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddMarkupContent(115, "\r\n                        我已阅读并同意 ");
                            __builder6.OpenElement(116, "a");
                            __builder6.AddAttribute(117, "href", "javascript:void(0)");
                            // Opens the article dialog with the privacy-policy address from
                            // settings.
                            __builder6.AddAttribute(118, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { refDialogArticle.Show("隐私政策", _settings.PolicyPrivacyUrl); }));
                            // Stops the click from bubbling past the link to the enclosing check
                            // component.
                            __builder6.AddEventStopPropagationAttribute(119, "onclick", true);
                            __builder6.AddMarkupContent(120, "隐私政策");
                            __builder6.CloseElement();
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    // Gives mLogin the form instance it calls Validate on.
                    __builder4.AddComponentReferenceCapture(121, (__value) => {
                        refForm = (Masa.Blazor.MForm)__value;
                    }
                    );
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(122, "\r\n        <div style=\"text-align:center;margin-top:30px; color:#999;\"></div>");
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(123, "\r\n  ");
            __builder2.OpenComponent<SyveNo.Components.Shared.Footer>(124);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(125, "\r\n     ");
            __builder2.OpenComponent<SyveNo.Components.Pages.DialogArticle>(126);
            // Lets the privacy link open this dialog.
            __builder2.AddComponentReferenceCapture(127, (__value) => {
                refDialogArticle = (DialogArticle)__value;
            }
            );
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(128, "\r\n     ");
            __builder2.OpenComponent<SyveNo.Components.Shared.Com.ComDialogUpgrade>(129);
            __builder2.AddComponentReferenceCapture(130, (__value) => {
                refComDialogUpgrade = (ComDialogUpgrade)__value;
            }
            );
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

        /// <summary>
        /// Runs on every parameter set, not only the first, so each run makes a new picture code
        /// and reloads the stored values. mNewVerifyImg runs first with whatever ServiceDomain
        /// clientInfo already holds. A stored code without a known domain then goes through
        /// ClientCodeChange, which looks up the domain and makes the picture code again. Any
        /// exception is shown as a toast, and then HideProgressCircular is skipped.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                StatusBarHelper.SetPrimaryBar();
                mNewVerifyImg();
                // A missing key leaves the field at the default value, which the required field
                // then rejects on submit.
                loginForm.userName = await _localStorage.GetItemAsync<string>("username");
                loginForm.clientCode = await _localStorage.GetItemAsync<string>("clientcode");
                // Skips the environment request when clientInfo already has a service domain.
                if (!string.IsNullOrWhiteSpace(loginForm.clientCode) && string.IsNullOrWhiteSpace(clientInfo.ServiceDomain))
                {
                    await ClientCodeChange(loginForm.clientCode);
                }
                // 版本更新检测: yields once first, so the first render has captured the dialog's
                // reference even when every call above completed at once.
                await Task.Yield();
                // The result of the upgrade check is not used here.
                await refComDialogUpgrade.GetVersionNew(false);
                _popSvc.HideProgressCircular();
            }
            catch (Exception ex)
            {
                await _popSvc.ShowToast(ex.Message, AlertTypes.None);
            }
        }

        /// <summary>
        /// 产生验证图片
        /// </summary>
        void mNewVerifyImg()
        {
            // Without a service domain nothing changes, so the earlier sign, code and URL stay as
            // they were.
            if (!string.IsNullOrWhiteSpace(clientInfo.ServiceDomain))
            {
                // A new GUID ties the picture request to this attempt. The same verifyCodeSign
                // stays in loginForm and goes out with the login request. Clearing verifyCode keeps an
                // old answer from being sent with a new picture.
                loginForm.verifyCodeSign = Guid.NewGuid().ToString();
                loginForm.verifyCode = "";
                // The host is ServiceDomain, the path is /Basic/Base/GetVerifyCode, and the new
                // sign is passed as the sign query value.
                verifyCodeUrl = "https://" + clientInfo.ServiceDomain + "/Basic/Base/GetVerifyCode?sign=" + loginForm.verifyCodeSign;
            }
        }
        /// <summary>
        /// 企业编号变化了
        /// </summary>
        /// <param name="value"></param>
        private async Task ClientCodeChange(string value)
        {
            // The order matters: the code is stored, the domains are looked up, and only then is
            // the picture code made, so it uses the new domain. When the lookup fails
            // ServiceDomain is blank, mNewVerifyImg does nothing, and the image is hidden.
            loginForm.clientCode = value;
            await CheckClientCode();
            mNewVerifyImg();
        }
        /// <summary>
        /// 检查当前code的相关服务域名
        /// </summary>
        /// <returns>true：检查正常</returns>
        private async Task<bool> CheckClientCode()
        {
            // An empty or whitespace code returns false without a request and without touching
            // clientInfo.
            if (!string.IsNullOrWhiteSpace(loginForm.clientCode))
            {
                var dtoRes = await _envApi.GetEnvironment(null, loginForm.clientCode);
                // Code is recorded before the result is checked, so a failed lookup still saves
                // the new code, with blank domains.
                clientInfo.Code = loginForm.clientCode;
                if (dtoRes.Success && dtoRes.Dto != null)
                {
                    clientInfo.PCDomain = dtoRes.Dto.DomainName;
                    clientInfo.MobileDomain = dtoRes.Dto.MobileDomainName;
                    clientInfo.ServiceDomain = dtoRes.Dto.ServiceDomainName;
                    // Persists the resolved domains under CLIENT_INFO.
                    PreferencesHelper.SetObj(PreferencesConst.CLIENT_INFO, clientInfo);
                    return true;
                }
                else
                {
                    // Blank domains hide the picture code and switch its hint back to asking for
                    // an enterprise code.
                    clientInfo.PCDomain = "";
                    clientInfo.MobileDomain = "";
                    clientInfo.ServiceDomain = "";
                    PreferencesHelper.SetObj(PreferencesConst.CLIENT_INFO, clientInfo);
                    await _popSvc.ShowToast("未检索到可用企业编号信息", AlertTypes.Warning);
                }
            }

            return false;
        }

        /// <summary>
        /// OK登录
        /// </summary>
        async Task mLogin()
        {
            // An invalid form stops here with a toast before any network call.
            _valid = refForm.Validate();
            if (!_valid)
            {
                await _popSvc.ShowToast("请先完成信息填写", AlertTypes.None);
                return;
            }
            if (!loginForm.Agree)
            {
                await _popSvc.ShowToast("请先阅读并同意隐私政策", AlertTypes.None);
                return;
            }
            try
            {
                // Looks up the domains again on every attempt. For an empty code this toast is the
                // only message; for an unknown code it follows CheckClientCode's own warning.
                if (!await CheckClientCode())
                {
                    await _popSvc.ShowToast("企业编号有误，请检查后重新输入", AlertTypes.None);
                    return;
                }
                var destroyedAccounts = await _localStorage.GetItemAsync<List<DestoryAccount>>("DestoryAccounts");
                // An entry blocks the login when its ClientCode equals the upper-cased input, its
                // UserName equals the lower-cased input, and its DestoryTime plus one day is still
                // later than now. For example, an entry destroyed at 10:00 blocks until 10:00 the
                // next day. The null checks keep ToUpper and ToLower from running on null.
                if (destroyedAccounts != null && loginForm.clientCode != null && loginForm.userName != null && destroyedAccounts.Any(q => q.ClientCode == loginForm.clientCode.ToUpper() && q.UserName == loginForm.userName.ToLower() && q.DestoryTime.AddDays(1) > DateTime.Now))
                {
                    await _popSvc.ShowToast("该账号已销毁,无法登录", AlertTypes.None);
                    return;
                }
                // Both services are resolved from the provider at call time; GetService returns
                // null when a type is not registered.
                var authorizeApi = _serviceProvider.GetService<AuthorizeApi>();
                var userSvc = _serviceProvider.GetService<UserService>();
                // A public key is fetched on every attempt; a null Dto is passed on as an empty
                // key string.
                var publicKey = await authorizeApi.GetPublicKey();
                var request = loginForm.ToRequest();
                // The password on the request is replaced by its RSA ciphertext, using OAEP with
                // SHA-256 and base64 output.
                request.passWord = CryptoHelper.RSAEncrypt(publicKey.Dto ?? "", request.passWord, "base64", RSAEncryptionPadding.OaepSHA256);
                var res = await authorizeApi.GetToken(request);
                // When Success is false, nothing more happens here except the new picture code in
                // finally.
                if (res.Success)
                {
                    // Order on success: the token is saved, then user info is loaded, then the
                    // auth state provider is told of the login, then the user name and code are
                    // stored for the next visit, and last the page navigates to "/".
                    PreferencesHelper.SetObj(PreferencesConst.TOKEN, res.Dto ?? "");
                    await userSvc.GetUserInfo(true);
                    // The cast requires the registered provider to be ExternalAuthStateProvider;
                    // otherwise the exception is shown as a toast.
                    await ((ExternalAuthStateProvider)AuthenticationStateProvider).LogInAsync();
                    await _localStorage.SetItemAsync("username", loginForm.userName);
                    await _localStorage.SetItemAsync("clientcode", loginForm.clientCode);
                    // Navigates without a forced reload and without replacing the history entry;
                    // the location handler below lets a target of "/" through.
                    _navManager.NavigateTo("/", false, false);
                }
            }
            catch (Exception ex)
            {
                await _popSvc.ShowToast(ex.Message, AlertTypes.Error);
            }
            finally
            {
                // Runs for every attempt that got past the validity and agreement checks, success
                // or not, so a retry never sends the sign that was just used.
                mNewVerifyImg();
            }
        }
        async Task mInvalidLogin()
        {
            // Reached when the form's own validation fails on submit.
            await _popSvc.ShowToast("表单验证失败，请检查", AlertTypes.None);
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Registers the handler once; the registration is kept so Dispose can remove it.
            if (firstRender)
            {
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        /// <summary>
        /// Compares TargetLocation with the string "/" and cancels the navigation whenever they
        /// differ.
        /// </summary>
        private ValueTask OnLocationChanging(LocationChangingContext context)
        {
            if (context.TargetLocation != "/")
            {
                context.PreventNavigation();
            }

            return ValueTask.CompletedTask;
        }

        public void Dispose()
        {
            // Removes the location handler when the page goes away; registration is null if the
            // page never rendered.
            registration?.Dispose();
        }

        /// <summary>
        /// Set on the first render and released in Dispose.
        /// </summary>
        IDisposable? registration;
    }

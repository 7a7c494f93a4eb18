// Replacement for the travel back end (not the product's server): plain HTML stand-ins for the billing service's pay
// page (always unpaid), the company's mobile site (/transfer) and the privacy policy page.
using System.Text;
using Shares.Enums;

namespace SyveNo.Server;

public static class PageEndpoints
{
    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapGet("/Pay", (ServerStore store, string? orderId, string? flightTicketApplyId, string? sign) =>
        {
            var user = store.UserOfTokenSign(sign);
            if (user == null)
                return Page("支付", "<p class=\"bad\">签名无效或已过期，请返回订单重新发起支付。</p>", 401);
            lock (store.Gate)
            {
                var order = ServerApp.ToGuid(orderId) is Guid id ? store.VisibleOrder(user, id) : null;
                if (order == null)
                    return Page("支付", "<p class=\"bad\">未找到该订单。</p>", 404);
                var apply = order.FlightTicketApplies.FirstOrDefault(a => a.Id == ServerApp.ToGuid(flightTicketApplyId));
                var amount = apply?.UnPaidAmount ?? order.UnPaidInAmount;
                return Page("支付", $"""
                    <p>订单号：<b id="orderNo">{BasicEndpoints.Escape(order.OrderNo)}</b></p>
                    {(apply == null ? "" : $"<p>申请单号：{BasicEndpoints.Escape(apply.ApplyNo)}（{apply.Type}）</p>")}
                    <p>应付金额：<b id="amount">￥{amount:0.##}</b></p>
                    <p>支付状态：<b id="state">{EnumPaidState.未支付}</b></p>
                    <button disabled>确认支付</button>
                    <p class="note">此页面为账单服务的替身：不能在此完成支付，订单保持未支付。</p>
                    """);
            }
        });
        app.MapGet("/transfer", (ServerStore store, string? sign, string? url) =>
        {
            var user = store.UserOfTokenSign(sign);
            if (user == null)
                return Page("企业移动站点", "<p class=\"bad\">签名无效或已过期，请返回重新进入。</p>", 401);
            return Page("企业移动站点", $"""
                <p>请求的页面：<b id="url">{BasicEndpoints.Escape(url ?? "/")}</b></p>
                <p>用户：<b id="user">{BasicEndpoints.Escape(user.Name)}</b>（{BasicEndpoints.Escape(user.UserName)}）</p>
                <p>企业：{BasicEndpoints.Escape(store.Company.Name)}（{BasicEndpoints.Escape(store.Company.Code)}）</p>
                <p class="note">此页面为企业移动站点的替身，仅显示所请求的页面和用户。</p>
                """);
        });
        app.MapGet("/Policy/Privacy", (ServerStore store) => Page("隐私政策", $"""
            <p>{BasicEndpoints.Escape(store.Company.Name)}（以下简称“我们”）重视您的个人信息保护。本政策说明我们在您使用差旅预订服务时如何收集、使用和保护您的信息。</p>
            <h3>一、我们收集的信息</h3><p>为完成机票预订，我们需要收集出行人的姓名、证件类型及号码、出生日期、性别、手机号码和邮箱，以及您的工号和所属组织。</p>
            <h3>二、信息的使用</h3><p>上述信息仅用于预订、出票、改签、退票、审批和费用结算，并按航空公司和监管要求提供给相关承运方。</p>
            <h3>三、信息的保护</h3><p>我们采用加密传输和访问控制保护您的信息，证件号码等敏感信息在页面上脱敏显示。</p>
            <h3>四、您的权利</h3><p>您可以在“我的”中查看、修改或删除常用证件信息，也可以注销账号。</p>
            <h3>五、联系我们</h3><p>如有疑问，请致电 4000000000。</p>
            """));
    }

    const string Style = "body{font-family:sans-serif;margin:16px;color:#333}h2{color:#003a8f}.bad{color:#e60012}.note{color:#999;font-size:12px}button{padding:8px 24px}";

    static IResult Page(string title, string body, int status = 200)
    {
        var html = $"""
            <!DOCTYPE html>
            <html lang="zh-CN"><head><meta charset="utf-8"><meta name="viewport" content="width=device-width, initial-scale=1">
            <title>{title}</title>
            <style>{Style}</style>
            </head><body><h2>{title}</h2>
            {body}
            </body></html>
            """;
        return Results.Content(html, "text/html; charset=utf-8", Encoding.UTF8, status);
    }
}

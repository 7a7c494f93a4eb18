/*
 * Tests of sending an order's applications for approval and of closing approval records, against
 * the one server and ServerStore that every test in AppCollection shares. The UI tests sign in,
 * open an order's details and click through the rendered Routes, then read ServerStore.Approvals
 * directly to check the result. The last test calls CreateApproval and CancelApproval without any
 * UI and checks each refusal message. Each test builds its own order, and because approvals pile
 * up in the shared store, records are always found by this test's order or application ids.
 */
using Bunit;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;
using SyveNo.Server;
using Xunit;
using static SyveNo.Tests.OrderTestBookings;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class ApprovalTests(AppHarness app)
{
    [Fact]
    public async Task A_change_waiting_for_approval_is_sent_with_the_approvers_of_its_rule()
    {
        var (order, change) = Changed(app.Store, needApprove: true);
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText(change.ApplyNo);

        // The first press only opens the choice of applications. Pressing again with nothing
        // chosen gives the prompt, and only after the change's card is picked does the third press
        // reach the approvers.
        ButtonOf(cut, "送审").Click();
        cut.WaitForText("选择待审批的申请");
        ButtonOf(cut, "送审").Click();
        cut.WaitForText("请先选择待送审的申请");
        cut.FindAll(".oneTicket").Single(e => e.TextContent.Contains(change.ApplyNo)).Click();
        ButtonOf(cut, "送审").Click();
        // The approver names are the rule's approvers for the change type, joined with 、.
        cut.WaitForText("刘经理、孙主管");
        ButtonOf(cut, "确认送审").Click();
        cut.WaitForText("送审成功");

        // The change's id is used because other tests add their own records to the same store.
        var record = Assert.Single(app.Store.Approvals, r => r.ApplicationIds.Contains(change.Id));
        // Comparing one tuple checks state, type and key in a single assert.
        Assert.Equal((EnumApprovalOrderState.待审批, EnumApprovalOrderType.国内机票改签, order.Id), (record.Detail.State, record.Detail.Type, record.Key));
    }

    [Fact]
    public async Task An_approval_record_shows_its_steps_and_closes_after_the_confirm()
    {
        // needApprove makes the booking itself create a record keyed by the order id, as the next
        // line expects.
        var order = Book(app.Store, EnumTravelMode.因公, "MU5105", 24, "Y", needApprove: true);
        var record = Assert.Single(app.Store.Approvals, r => r.Key == order.Id);
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText("待审批");

        cut.Find(".SStemCard").Click();
        // Waits until two panel headers exist. The second one holds the record's steps.
        cut.WaitForElements(".m-expansion-panel-header", 2)[1].Click();
        cut.WaitForText("陈总监");
        ButtonOf(cut, "关闭送审").Click();
        cut.WaitForText("您是否确认关闭送审？");
        ButtonOf(cut, "确定").Click();
        cut.WaitForText("取消成功");
        // The record fetched before the clicks is read again, so the test expects the cancel to
        // change it in place.
        Assert.Equal(EnumApprovalOrderState.已取消, record.Detail.State);
    }

    [Fact]
    public async Task An_applications_card_shows_its_approval_record_at_the_first_opening()
    {
        var (order, change) = Changed(app.Store, needApprove: true);
        var me = app.Store.UserByName("zhangwei")!;
        // The record exists before sign-in, so the card has to show it the first time it is
        // opened.
        var (id, _) = app.Store.CreateApproval(me, Request(app.Store, me, order, EnumApprovalOrderType.国内机票改签, change.Id));
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText(change.ApplyNo);

        cut.Find(".flightTripSampleCard").Click();
        // Selectors are scoped to the active bottom sheet so they don't match the same classes on
        // the page beneath it.
        cut.WaitForElement(".m-bottom-sheet--active .SStemCard").Click();
        cut.WaitForElements(".m-bottom-sheet--active .m-expansion-panel-header").Last().Click();
        cut.WaitForText("刘经理");
        ButtonOf(cut, "关闭送审").Click();
        ButtonOf(cut, "确定").Click();
        cut.WaitForText("取消成功");
        Assert.Equal(EnumApprovalOrderState.已取消, Assert.Single(app.Store.Approvals, r => r.Detail.Id == id).Detail.State);
    }

    [Fact]
    public void Sending_needs_a_waiting_application_and_a_rule_for_its_type()
    {
        var store = app.Store;
        var me = store.UserByName("zhangwei")!;
        var (order, change) = Changed(store, needApprove: true);
        // This local function hides the static Request and fixes store, user and order, so each
        // line below only varies type and ids.
        DtoCreateApprovalOrder Request(EnumApprovalOrderType type, params Guid[] ids) => ApprovalTests.Request(store, me, order, type, ids);

        Assert.Equal("请先选择待送审的申请", store.CreateApproval(me, Request(EnumApprovalOrderType.国内机票改签)).Message);
        Assert.Equal("未配置该类型的审批规则，无需送审", store.CreateApproval(me, Request(EnumApprovalOrderType.国内机票线下操作, change.Id)).Message);
        // The order's first ticket application is not waiting to be sent, unlike the change.
        Assert.Equal("所选申请不是待送审状态", store.CreateApproval(me, Request(EnumApprovalOrderType.国内机票改签, order.FlightTicketApplies[0].Id)).Message);
        // Another user gets the same message whether or not the order exists.
        Assert.Equal("未找到该订单或无权操作", store.CreateApproval(store.UserByName("lina")!, Request(EnumApprovalOrderType.国内机票改签, change.Id)).Message);

        var (id, message) = store.CreateApproval(me, Request(EnumApprovalOrderType.国内机票改签, change.Id));
        Assert.Equal("送审成功", message);
        // Sending the same change a second time is refused while its record is waiting.
        Assert.Equal("所选申请已在审批中", store.CreateApproval(me, Request(EnumApprovalOrderType.国内机票改签, change.Id)).Message);
        Assert.Equal("未找到该审批单或无权操作", store.CancelApproval(store.UserByName("lina")!, id!.Value));
        // CancelApproval returns null on success and a message on refusal.
        Assert.Null(store.CancelApproval(me, id.Value));
        Assert.Equal("审批单已取消，不能取消", store.CancelApproval(me, id.Value));
    }

    /// <summary>A request to send these applications of the order for approval, from the user's main organization.</summary>
    static DtoCreateApprovalOrder Request(ServerStore store, SeedUser user, DtoClientOrderDetail order, EnumApprovalOrderType type, params Guid[] ids) => new()
    {
        Type = type, Key = order.Id, UserOrganizationId = store.MainOrganization(user).Id, Extended = new ApprovalOrderExtended { ApplicationIdList = [.. ids] }
    };
}

/*
 * Adds a settable Checked flag to the approval data inherited from DtoApproval.
 */
using Shares.Dtos.Client;

namespace SyveNo.Models
{
    public class ApprovalModel : DtoApproval
    {
        public bool Checked { get; set; }
    }

}

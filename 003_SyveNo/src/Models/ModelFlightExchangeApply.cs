/*
 * Holds an over-standard reason, its selected value and the options that can be chosen from.
 */
using Shares.Dtos.DM;

namespace SyveNo.Models
{
    public class ModelFlightExchangeApply
    {
        public string OverStandardReason { get; set; } = "";
        public string? OverStandardReasonValue { get; set; }
        public List<ModelSelectOption<string>> OverStandardReasonOptions { get; set; } = [];
    }
}

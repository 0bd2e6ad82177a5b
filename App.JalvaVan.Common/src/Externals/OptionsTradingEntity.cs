/*
 * Plain data for one trading entity: its base figure, minimum fee, limited-company and audit
 * flags, and FPA document id and text.
 */
namespace App.JalvaVan.Common.Externals
{
    public class OptionsTradingEntity
    {
        public string Name { get; internal set; }
        public double BaseFigure { get; set; }
        public bool IsLimitedCompany { get; set; }
        public bool IsAuditRequired { get; set; }
        public double MinimumFee { get; set; }
        public int FPADocumentId { get; set; }
        public string FPAText { get; set; }
    }
}

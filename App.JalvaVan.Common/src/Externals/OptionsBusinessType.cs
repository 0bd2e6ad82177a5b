/*
 * A business type option with a base figure, a minimum fee, an audit flag and text, compared by
 * its GUID Id alone.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsBusinessType
    {
        public string Id { get; internal set; }
        public string Name { get; set; }
        public double BaseFigure { get; set; }
        public bool IsAuditRequired { get; set; }
        public double MinimumFee { get; set; }
        public string FPAText { get; set; }

        /// <summary>
        /// FPAText starts as an empty string here, while the other constructor stores fpaText as
        /// passed, null included.
        /// </summary>
        public OptionsBusinessType()
        {
            FPAText = string.Empty;
            Id = System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// The audit argument becomes IsAuditRequired.
        /// </summary>
        public OptionsBusinessType(string name, double baseFigure, bool audit, double minimumFee, string fpaText)
        {
            Id = System.Guid.NewGuid().ToString();
            Name = name;
            BaseFigure = baseFigure;
            IsAuditRequired = audit;
            MinimumFee = minimumFee;
            FPAText = fpaText;
        }
        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return ((OptionsBusinessType)obj).Id == Id;
        }
        /// <summary>
        /// A null Id hashes to 0, and two instances with null Ids are equal, so the hash stays
        /// consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}

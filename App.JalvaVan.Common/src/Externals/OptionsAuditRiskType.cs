/*
 * A named audit-risk option with an integer Value and text. Its identity is its Id, a new GUID
 * string per construction, and Equals and GetHashCode both use only that Id.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsAuditRiskType
    {
        public string Id { get; internal set; }
        public string Name { get; set; }
        public int Value { get; set; }
        public string FPAText { get; set; }

        public OptionsAuditRiskType()
        {
            FPAText = string.Empty;
            Id = System.Guid.NewGuid().ToString();
        }
        public OptionsAuditRiskType(string name, int value, string fpaText)
        {
            Id = System.Guid.NewGuid().ToString();
            Name = name;
            Value = value;
            FPAText = fpaText;
        }
        /// <summary>
        /// Two instances with equal Name and Value but different Ids are unequal, and a subclass
        /// instance never equals a base instance because the runtime types must match.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return ((OptionsAuditRiskType)obj).Id == Id;
        }
        public override int GetHashCode()
        {
            return Id?.GetHashCode() ?? 0;
        }
    }
}

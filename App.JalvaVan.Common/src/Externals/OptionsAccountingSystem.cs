/*
 * Describes an accounting system with a name, a related document id and its list of accounting
 * descriptions, identified by an Id generated as a new GUID when the object is built.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsAccountingSystem
    {
        public string Id { get; internal set; }
        public string Name { get; set; }
        public int RelatedDocumentId { get; set; }
        public OptionsAccountingDescription[] AccountingDescriptions { get; set; }

        public OptionsAccountingSystem()
        {
            Id = Guid.NewGuid().ToString();
        }

        public OptionsAccountingSystem(string name, int relatedDocumentId, OptionsAccountingDescription[] accountingDescriptions)
        {
            Id = Guid.NewGuid().ToString();
            Name = name;
            RelatedDocumentId = relatedDocumentId;
            AccountingDescriptions = accountingDescriptions;
        }

        /// <summary>
        /// Compares Id only; Name, RelatedDocumentId and the description array play no part.
        /// Because Id has an internal setter, code outside the assembly cannot make two instances
        /// equal by copying an Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType()) return false;
            var system = (OptionsAccountingSystem)obj;
            return system.Id == Id;
        }

        public override int GetHashCode()
        {
            // Uses the Id hash, consistent with the Id-based Equals when the
            // object serves as a dictionary or set key.
            return Id != null ? Id.GetHashCode() : 0;
        }
    }
}

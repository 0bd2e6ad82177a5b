/*
 * A fixed-price project built on OtherProject. Its Price ignores the quote options and returns
 * FixedPrice, and its Equals compares field values instead of Id alone.
 */
using System;
using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.Common.Externals
{
    public class SpecialProject : OtherProject
    {
        public string Project { get; set; } // mutable
        public double FixedPrice { get; set; } // mutable


        public SpecialProject()
        {
        }
        /// <summary>
        /// Project is not set here, so it stays null.
        /// </summary>
        internal SpecialProject(string id, OtherProject.ProjectType projectType, string description, double fixedPrice, bool monthlyNotUpFront, bool selected, bool started)
        {
            Id = id;
            Type = (int)projectType;
            Description = description;
            FixedPrice = fixedPrice;
            MonthlyNotUpFront = monthlyNotUpFront;
            Selected = selected;
            Started = started;
        }
        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null || GetType() != obj.GetType())
                return false;

            SpecialProject project = (SpecialProject)obj;
            // Project is not part of the comparison, so two projects that differ only there are
            // equal; FixedPrice uses exact double equality.
            return project.Id == Id && project.Type == Type && project.Description == Description && project.FixedPrice == FixedPrice && project.MonthlyNotUpFront == MonthlyNotUpFront && project.Started == Started && project.Selected == Selected;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        internal override double Price(QuoteOptions quoteOptions)
        {
            return FixedPrice;
        }
    }
}

/*
 * Menu item that holds ordered categories of optional extras and exposes add, move up, move down
 * and delete for a category as delegates. Like the section class, each edit copies Sections into a
 * list, applies the change and assigns a new array. The constructor does not set Sections, so this
 * assembly must assign it before any provider is called, because ToList needs a non-null source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.OptionsTool;

namespace App.RP.Common.Externals
{
    public class OptionalExtrasMenuItem : LHSMenuItem
    {
        public OptionalExtrasMenuItem(string title)
            : base(title)
        {
            // These are the column headings shared by every section's rows, title then price,
            // which match the two public OptionalExtraRow properties.
            Headers = new[] { "Title", "Price" };
            AddSectionProvider = () => DoAddSectionProvider();
            MoveSectionUpProvider = section => DoMoveSectionUpProvider(section);
            MoveSectionDownProvider = section => DoMoveSectionDownProvider(section);
            DeleteSectionProvider = section => DoDeleteSectionProvider(section);
        }

        public string[] Headers { get; private set; }
        public OptionalExtraSection[] Sections { get; internal set; }

        public Action AddSectionProvider { get; private set; }
        public Action<OptionalExtraSection> MoveSectionUpProvider { get; private set; }
        public Action<OptionalExtraSection> MoveSectionDownProvider { get; private set; }
        public Action<OptionalExtraSection> DeleteSectionProvider { get; private set; }

        private void DoAddSectionProvider()
        {
            var tempSections = Sections.ToList();
            // A new category goes at the end and, through the section constructor, starts empty
            // and expanded.
            tempSections.Add(new OptionalExtraSection { Title = "New Category" });
            Sections = tempSections.ToArray();
        }

        private void DoMoveSectionUpProvider(OptionalExtraSection section)
        {
            var tempSections = Sections.ToList();
            var currentIndex = tempSections.IndexOf(section);
            // The first section stays where it is. For example, sections a, b, c with c (index 2)
            // moved up give a, c, b.
            if (currentIndex > 0)
            {
                tempSections.RemoveAt(currentIndex);
                tempSections.Insert(currentIndex - 1, section);
            }
            Sections = tempSections.ToArray();
        }

        private void DoMoveSectionDownProvider(OptionalExtraSection section)
        {
            var tempSections = Sections.ToList();
            var currentIndex = tempSections.IndexOf(section);
            // The last section stays where it is. For example, sections a, b, c with a (index 0)
            // moved down give b, a, c.
            if (currentIndex < tempSections.Count - 1)
            {
                tempSections.RemoveAt(currentIndex);
                tempSections.Insert(currentIndex + 1, section);
            }
            Sections = tempSections.ToArray();
        }

        private void DoDeleteSectionProvider(OptionalExtraSection section)
        {
            var tempSections = Sections.ToList();
            // Removes the first entry equal by reference; a section that is not present leaves the
            // contents as they were.
            tempSections.Remove(section);
            Sections = tempSections.ToArray();
        }
    }
}

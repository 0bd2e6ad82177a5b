/*
 * Connects a shared options-editing controller to the platform options view. Begin installs
 * Dashboard and Forward header buttons that save before they navigate, then builds the UI. Saving
 * sends the current LHSGroups to the controller's UpdateProvider, which returns the groups to keep
 * and a message. A non-empty message is shown as an alert and blocks navigation. BuildFields picks
 * how each page is drawn; on the optional-extras page every structural edit changes the model
 * first and then calls SaveAndReload, which saves and rebuilds the selected page from that model.
 */
using System;
using App.ITP.Common.Externals;
using Lib.OSX;

namespace App.ITP.OSX
{
    public class ITPModifyOptionsMode : Lib.OSX.ModifyOptionsViewController, App.ITP.Common.ModifyOptionsMode.IModifyOptionsModeUserInterface, Lib.Common.Modes.IModeUserInterface
    {
        /// <summary>
        /// Owns navigation and validation; set once in the constructor and used by every save and
        /// header-button action.
        /// </summary>
        App.ITP.Common.ModifyOptionsMode.IModifyOptionsModeController _controller;

        public ITPModifyOptionsMode(App.ITP.Common.ModifyOptionsMode.IModifyOptionsModeController controller)
            : base(Resources.Colors.APP_TINT)
        {
            _controller = controller;
        }

        #region IModifyOptionsModeUserInterface

        public void Begin(string title, string currencySymbol, string wordPickerURL, Lib.Common.OptionsTool.LHSGroup[] items)
        {
            // All header and UI changes run on the main thread, so Begin can be called from any
            // thread.
            Lib.OSX.ThreadHelper.EnsureInvokeOnMainThread(() =>
            {
                HeaderButtonsView.LeftHeaderButtonViewModels = new Lib.OSX.HeaderButtonViewModel[]
                {
                    new Lib.OSX.HeaderButtonViewModel(Lib.OSX.ButtonTypeEnum.Dashboard, () =>
                        {
                            // Leaving goes through SaveOptions first; if the controller reports a
                            // message, the alert is shown and the user stays on this screen.
                            if (SaveOptions())
                            {
                                _controller.ShowDashboard();
                            }
                        }, true),
                    new Lib.OSX.HeaderButtonViewModel(Lib.OSX.ButtonTypeEnum.Forward, () =>
                        {
                            // Same rule as the Dashboard button: ShowPrevious is reached only when
                            // the save returns true.
                            if (SaveOptions())
                            {
                                _controller.ShowPrevious();
                            }
                        }, true)
                };

                // Runs after the header buttons are assigned, inside the same main-thread block.
                BeginUI(title, currencySymbol, wordPickerURL, items);
            });
        }

        public Lib.Common.PDF.IPDFTool CreatePDFTool()
        {
            return new Lib.OSX.PDF.PDFTool();
        }

        public void AskUser(string message, Action<bool> returnAction)
        {
            // The confirmation is shown on this view's window with an empty second text, and
            // returnAction is passed straight through to it.
            Lib.OSX.AlertHelper.ShowAlertConfirm(message, string.Empty, returnAction, View.Window);
        }

        #endregion

        /// <summary>
        /// Saves even if validation then fails, and reloads anyway, so the page is redrawn from
        /// whatever LHSGroups the controller returned.
        /// </summary>
        public override void SaveAndReload()
        {
            SaveOptions();

            ReloadSelectedPageData();
        }

        /// <summary>
        /// The save result is not passed back to the caller, so a rejected save shows its alert
        /// from here but is not reported to the page change.
        /// </summary>
        public override void BeginChangingPage()
        {
            SaveOptions();
        }

        bool SaveOptions()
        {
            Lib.OSX.DebugUtils.WriteLine("+ Save Options");

            // The controller fills message through the out argument; LHSGroups is overwritten with
            // the returned groups before the message is checked, so it is replaced whether the
            // save passes or fails.
            string message = null;

            // A null or empty message means the save passed.
            LHSGroups = _controller.UpdateProvider(LHSGroups, out message);
            if (!string.IsNullOrEmpty(message))
            {
                // The alert is attached to this view's window; returning false is what stops the
                // header buttons from navigating.
                Lib.OSX.AlertHelper.ShowMessage(message, View.Window);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses a page builder: a rows item with a StaticHeader gets the editable extras table,
        /// anything else goes to the base builder, and a document item gets its own page only when
        /// the base builder returns null.
        /// </summary>
        protected override Lib.OSX.BaseCellField[] BuildFields(Lib.Common.OptionsTool.LHSMenuItem lhsMenuItem)
        {
            Lib.OSX.BaseCellField[] fields = null;

            var lhsMenuWithRowsItem = lhsMenuItem as Lib.Common.OptionsTool.LHSWithRowsMenuItem;
            if (lhsMenuWithRowsItem != null
                && lhsMenuWithRowsItem.StaticHeader != null)
            {
                // The reload callback is SaveAndReload, so each edit on this page saves and then
                // rebuilds the fields.
                fields = CreateOptionalExtrasPage(lhsMenuWithRowsItem, CurrencySymbol, () => { SaveAndReload(); });
            }
            else
            {
                fields = base.BuildFields(lhsMenuItem);
            }

            // Example: for a plain LHSDocumentMenuItem with no static header the base builder
            // returns null, so the document page is built here; any non-null base result is kept
            // as is.
            if (fields == null && lhsMenuItem is LHSDocumentMenuItem)
            {
                fields = CreateDocumentMenuItemPage(lhsMenuItem);
            }

            return fields;
        }

        /// <summary>
        /// Builds a centred text label followed by one button per ButtonText entry. GetDocument is
        /// read with the same index, so it needs at least as many entries as ButtonText.
        /// </summary>
        Lib.OSX.BaseCellField[] CreateDocumentMenuItemPage(Lib.Common.OptionsTool.LHSMenuItem lhsMenuItem)
        {
            var doc = lhsMenuItem as LHSDocumentMenuItem;

            var fields = new System.Collections.Generic.List<Lib.OSX.BaseCellField>();

            // Whether the label is added depends on the item's Title, but the label shows the
            // document's Text.
            if (lhsMenuItem.Title != null)
            {
                fields.Add(new Lib.OSX.LabelCellField
                    {
                        Title = doc.Text,
                        Alignment = MonoMac.AppKit.NSTextAlignment.Center
                    });
            }
            
            if (doc.ButtonText != null)
            {
                for (int i = 0; i < doc.ButtonText.Length; i++)
                {
                    var buttonText = doc.ButtonText[i];
                    // buttonText and action are declared inside the loop body, so each button's
                    // closure keeps its own pair and not the last one.
                    var action = doc.GetDocument[i];
                    var buttonField = new Lib.OSX.ButtonCellField
                    {
                        Title = buttonText,
                        TintColor = Resources.Colors.APP_TINT,
                        ActionClicked = () =>
                        {
                            if (action != null)
                            {
                                // The modal gets a factory that, when invoked, calls the document
                                // action to produce the HTML and fills the file name through its
                                // out parameter, returning both as a tuple.
                                Lib.OSX.DocumentModalView.NewInstance.Show(Resources.Colors.APP_TINT, buttonText,
                                                                           () =>
                                    {
                                        string filename = null;
                                        var html = action(out filename);

                                        return new Tuple<string,string>(html, filename);
                                    });
                            }
                        }
                    };
                    fields.Add(buttonField);
                }
            }

            return fields.ToArray();
        }

        /// <summary>
        /// Builds an add-group button, a column header from StaticHeader, then for each group a
        /// section header followed by its price rows. Every add, delete, move or expand toggle
        /// edits page.Groups or a group's Rows and then calls saveOptionsAndReload, so the fields
        /// are always rebuilt from the model rather than patched in place.
        /// </summary>
        Lib.OSX.BaseCellField[] CreateOptionalExtrasPage(Lib.Common.OptionsTool.LHSWithRowsMenuItem page, 
            string currencySymbol, Action saveOptionsAndReload)
        {
            var fields = new System.Collections.Generic.List<Lib.OSX.BaseCellField>();
            
            fields.Add(new Lib.OSX.ButtonCellField
            {
                ButtonCellType = Lib.OSX.ButtonCellType.Image1,
                ImageKey = "App.ITP.OSX.Resources.ic_add_red-32.png",
                ImageAssembly = GetType().Assembly,
                Enabled = page.AddEnabled,
                ActionClicked = () =>
                    {
                        // AddItem returns an array that is assigned back to page.Groups before the
                        // reload.
                        page.Groups = page.Groups.AddItem(new Lib.Common.OptionsTool.LHSMenuGroup(string.Empty, null));
                        
                        saveOptionsAndReload();
                    }
            });
            
            fields.Add(new Lib.OSX.TableHeaderCellField
            {
                Titles = page.StaticHeader,
                TintColor = Resources.Colors.APP_TINT
            });

            foreach (var section in page.Groups)
            {
                {
                    // The title stays empty when Titles is null or has no entries.
                    var sectionTitle = string.Empty;
                    if (section.Titles != null)
                    {
                        // take the first value as title
                        sectionTitle = section.Titles.Length > 0 ? section.Titles[0] : string.Empty;
                    }

                    fields.Add(new Lib.OSX.SectionHeaderCellField
                        {
                            Title = sectionTitle,
                            Enabled = (section.AddEnabled && section.DeleteEnabled && section.ReorderEnabled),
                            BottomLineVisible = true,

                            AddImageKey = "App.ITP.OSX.Resources.ic_add_red-32.png",
                            MoveUpImageKey = "App.ITP.OSX.Resources.Up-arrow-32.png",
                            MoveDownImageKey = "App.ITP.OSX.Resources.Down-arrow-32.png",
                            DeleteImageKey = "App.ITP.OSX.Resources.Delete-32.png",
                            EditImageKey = "App.ITP.OSX.Resources.Edit2-32.png",
                            ImageAssembly = GetType().Assembly,

                            IsExpanded = section.CollapsedOrExpanded,

                            ActionTitleChanged = (title) =>
                            {
                                // save the title
                                if (section.Titles != null)
                                {
                                    // A renamed title is stored only in Titles[0] when it exists
                                    // and causes no reload, so the typed text stays in the field.
                                    if (section.Titles.Length > 0)
                                    {
                                        section.Titles[0] = title;
                                    }
                                }
                            },
                            ActionToggleExpand = () =>
                            {
                                // Flipping this flag and reloading also shows or hides this
                                // section's rows, because each row's IsVisible is read from the
                                // same flag.
                                section.CollapsedOrExpanded = !section.CollapsedOrExpanded;

                                saveOptionsAndReload();       
                            },
                            ActionMovedDown = () =>
                                {
                                    // Move the section down one position
                                    var index = Array.FindIndex(page.Groups, (t) => t == section);
                                    // The section is found by reference; the result of Move is not
                                    // assigned back, unlike AddItem and Remove, whose returned
                                    // arrays replace page.Groups.
                                    page.Groups.Move(index, index + 1);

                                    saveOptionsAndReload();
                                },
                            ActionMovedUp = () =>
                                {
                                    // Move the section up one position
                                    var index = Array.FindIndex(page.Groups, (t) => t == section);
                                    page.Groups.Move(index, index - 1);

                                    saveOptionsAndReload();
                                },
                            ActionDeleted = () =>
                                {
                                    // The array without the section replaces page.Groups, and the
                                    // reload drops that section's header and rows.
                                    page.Groups = page.Groups.Remove(section);

                                    saveOptionsAndReload();
                                },
                            ActionAdded = () =>
                                {
                                    // With no InsertAction the add button does nothing and no
                                    // reload happens.
                                    if (section.InsertAction != null)
                                    {
                                        var row = section.InsertAction();

                                        section.Rows = section.Rows.AddItem(row);

                                        saveOptionsAndReload();
                                    }
                                }
                        });
                    
                    // The rows array is captured here; the move closures search and move within
                    // this array, and each reload builds fresh closures.
                    var rows = section.Rows;
                    if (rows != null)
                    {
                        foreach (var row in rows)
                        {
                            {
                                // Only GenericLabelRow<double, string> rows get a field; rows of
                                // any other type are skipped and not shown.
                                var doubleStringRow = row as Lib.Common.OptionsTool.GenericLabelRow<double, string>;
                                if (doubleStringRow != null)
                                {
                                    // The currency symbol shown comes from each row's Value2.
                                    fields.Add(new Lib.OSX.TitlePriceEditableCellField
                                    {
                                        Title = doubleStringRow.Label,
                                        Price = doubleStringRow.Value,
                                        CurrencySymbol = doubleStringRow.Value2,
                                        Enabled = doubleStringRow.Enabled,

                                        MoveUpImageKey = "App.ITP.OSX.Resources.Up-arrow-32.png",
                                        MoveDownImageKey = "App.ITP.OSX.Resources.Down-arrow-32.png",
                                        DeleteImageKey = "App.ITP.OSX.Resources.Delete-32.png",
                                        ImageAssembly = GetType().Assembly,

                                        IsVisible = section.CollapsedOrExpanded,

                                        ActionPriceChanged = (price) =>
                                            {
                                                // Price and title edits are written straight to the
                                                // row without a reload.
                                                doubleStringRow.Value = price;
                                            },
                                        ActionTitleChanged = (title) =>
                                            {
                                                doubleStringRow.Label = title;
                                            },
                                        ActionMovedDown = () =>
                                            {
                                                // Move the row down one position
                                                var index = Array.FindIndex(rows, (t) => t == row);
                                                rows.Move(index, index + 1);

                                                saveOptionsAndReload();
                                            },
                                        ActionMovedUp = () =>
                                            {
                                                // Move the row up one position
                                                var index = Array.FindIndex(rows, (t) => t == row);
                                                rows.Move(index, index - 1);

                                                saveOptionsAndReload();
                                            },
                                        ActionDeleted = () =>
                                            {
                                                // Deleting assigns the shorter array to
                                                // section.Rows, then reloads to rebuild the list.
                                                section.Rows = section.Rows.Remove(row);

                                                saveOptionsAndReload();
                                            }
                                    });
                                }
                            }
                        }
                    }
                }
            }
            
            return fields.ToArray();
        }
    }
}

/*
 * Joins the shared options view controller to the RP modify-options controller. Begin records
 * whether editing is allowed, then on the main thread installs Dashboard and Back header buttons
 * that call the controller and starts the UI with the given groups. When the base class builds no
 * fields for a menu item, BuildFields builds a document page or an optional-extras page instead.
 * On the optional-extras page, structural buttons change the page model through its provider
 * methods and then call the reload callback, so the fields are rebuilt from the changed model.
 * Title and price edits write straight into the model without a reload.
 */
using System;
using Lib.OSX;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using App.RP.Common.Externals;
using System.Collections.Generic;
using App.RP.Common.ModifyOptionsMode;

namespace App.RP.OSX
{
    public class RPModifyOptionsMode : ModifyOptionsViewController, IModifyOptionsModeUserInterface
    {
        #region Fields

        /// <summary>
        /// Receives the dashboard and back navigation and the reload requests.
        /// </summary>
        private IModifyOptionsModeController _controller;

        /// <summary>
        /// Read when the optional-extras fields are built, so it must be set by Begin before any
        /// page is built.
        /// </summary>
        private bool _editable;

        #endregion

        #region Constructor

        public RPModifyOptionsMode(IModifyOptionsModeController controller) : base(Resources.Colors.APP_TINT)
        {
            _controller = controller;
        }

        #endregion

        #region IModifyOptionsMode Implementation

        public void Begin(string title, bool editable, string currencySymbol, string wordPickerURL, LHSGroup[] groups)
        {
            // Stored before the main-thread dispatch, so the value is in place before BeginUI can
            // build any page.
            this._editable = editable;
            // The header buttons and the UI start are UI work, so they run on the main thread.
            Lib.OSX.ThreadHelper.EnsureInvokeOnMainThread(() => {
                HeaderButtonsView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
                    new HeaderButtonViewModel(ButtonTypeEnum.Dashboard, _controller.ShowDashboard, true),
                    new HeaderButtonViewModel(ButtonTypeEnum.Back, _controller.ShowPrevious, true)
                };
                this.BeginUI(title, currencySymbol, wordPickerURL, groups);
            });
        }

        #endregion
            
        #region PDF

        public Lib.Common.PDF.IPDFTool CreatePDFTool()
        {
            return new Lib.OSX.PDF.PDFTool();
        }

        #endregion

        #region Public Methods

        public override void SaveAndReload()
        {
            // Saving is left to the controller, which reloads the options.
            _controller.ReloadOptions();
        }

        public override void BeginChangingPage()
        {
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// The base result is kept when it is not null. Otherwise only the two RP item types get
        /// fields, and any other type still returns null.
        /// </summary>
        protected override BaseCellField[] BuildFields(LHSMenuItem lhsMenuItem)
        {
            var cellFields = base.BuildFields(lhsMenuItem);
            if (cellFields == null)
            {
                if (lhsMenuItem is LHSDocumentMenuItem)
                {
                    cellFields = CreateDocumentMenuItemPage(lhsMenuItem);
                }
                else if (lhsMenuItem is OptionalExtrasMenuItem)
                {
                    cellFields = CreateOptionalExtrasPage(
                        lhsMenuItem, 
                        CurrencySymbol, 
                        ReloadSelectedPageData,
                        _editable);
                }
            }
            return cellFields;
        }

        #endregion

        #region Private Methods

        private BaseCellField[] CreateDocumentMenuItemPage(LHSMenuItem otPage)
        {
            // Not null here, because BuildFields calls this only for LHSDocumentMenuItem.
            var documentPage = otPage as LHSDocumentMenuItem;
            var cellFields = new List<BaseCellField>();
            if (otPage.Title != null)
            {
                cellFields.Add(new LabelCellField{ 
                    Title = otPage.Title,
                    Alignment = MonoMac.AppKit.NSTextAlignment.Center 
                });
            }
            if (documentPage.ButtonText != null)
            {
                // ButtonText and DocumentFuncs are read as parallel arrays, so DocumentFuncs needs
                // at least as many entries as ButtonText.
                for (var i = 0; i < documentPage.ButtonText.Length; i++)
                {
                    // These are locals declared inside the loop body, so each button's closure
                    // captures its own text and function rather than the shared index.
                    var buttonText = documentPage.ButtonText [i];
                    var action = documentPage.DocumentFuncs [i];
                    cellFields.Add(new ButtonCellField
                    {
                        Title = buttonText,
                        TintColor = Resources.Colors.APP_TINT,
                        ActionClicked = () => {
                            // A button whose function is null does nothing when clicked.
                            if (action != null)
                            {
                                DocumentModalView.NewInstance.Show(Resources.Colors.APP_TINT, buttonText, 
                                    () =>
                                    {
                                        // The document function runs only when the modal view
                                        // calls this. An empty or null path is paired with the
                                        // not-cached message, and a found path is paired with an
                                        // empty error.
                                        var file1Path = action();
                                        var errorMessage = string.IsNullOrEmpty(file1Path) ? "This document is not currently cached" : string.Empty;
                                        return new Tuple<string, string>(file1Path, errorMessage);
                                    });
                            }
                        }
                    });
                }
            }
            return cellFields.ToArray();
        }

        private BaseCellField[] CreateOptionalExtrasPage(LHSMenuItem rowMenuItem, string currencySymbol, Action actionReloadPageData, bool editable)
        {
            var rows = new List<BaseCellField>();

            var page = rowMenuItem as OptionalExtrasMenuItem;
            // Adds a new section, then reloads so the new section appears. The button is disabled
            // when the page is not editable.
            rows.Add(new ButtonCellField
                {
                    ImageKey = "App.RP.OSX.Resources.ic_add_red-32.png",
                    ImageAssembly = this.GetType().Assembly,
                    ButtonCellType = ButtonCellType.ImageVerticalCenter,
                    Enabled = editable,
                    ActionClicked = ()=>
                    {
                        page.AddSectionProvider();
                        actionReloadPageData();
                    }
                });

            rows.Add(new TableHeaderCellField
                {
                    Titles = page.Headers,
                    TintColor = Resources.Colors.APP_TINT
                });

            // Each section adds its header field and then one field per row, in the model's order.
            foreach (var section in page.Sections)
            {
                var title = section.Title;
                rows.Add(new SectionHeaderCellField
                {
                    Title = title,
                    IsExpanded = section.IsExpanded,
                    Enabled = editable,
                    BottomLineVisible = true,
                    MoveUpImageKey = "App.RP.OSX.Resources.Up-arrow.png",
                    MoveDownImageKey = "App.RP.OSX.Resources.Down-arrow.png",
                    DeleteImageKey = "App.RP.OSX.Resources.Delete.png",
                    EditImageKey = "App.RP.OSX.Resources.Edit2.png",
                    AddImageKey = "App.RP.OSX.Resources.ic_add_red-32.png",
                    ImageAssembly = this.GetType().Assembly,
                    ActionTitleChanged = n => {
                        // Renaming a section changes only the model and does not trigger a reload.
                        section.Title = n;
                    },
                    ActionToggleExpand = () =>
                    {
                        section.ToggleExpandProvider();
                        actionReloadPageData();
                    },
                    ActionMovedDown = ()=>
                    {
                        page.MoveSectionDownProvider(section);
                        actionReloadPageData();
                    },
                    ActionMovedUp = ()=>
                    {
                        page.MoveSectionUpProvider(section);
                        actionReloadPageData();
                    },
                    ActionDeleted = () =>
                    {
                        page.DeleteSectionProvider(section);
                        actionReloadPageData();
                    },
                    ActionAdded = () =>
                    {
                        section.AddRowProvider();
                        actionReloadPageData();
                    }
                });

                // The row closures below search this captured array, so move indexes are taken
                // from the section's rows as they were when the page was built.
                var rowsArray = section.Rows;
                if (rowsArray != null)
                {
                    foreach (var row in rowsArray)
                    {
                        rows.Add(new TitlePriceEditableCellField
                        {
                            Title = row.Title,
                            Price = row.Price,
                            CurrencySymbol = currencySymbol,
                            Enabled = editable,
                            MoveUpImageKey = "App.RP.OSX.Resources.Up-arrow.png",
                            MoveDownImageKey = "App.RP.OSX.Resources.Down-arrow.png",
                            DeleteImageKey = "App.RP.OSX.Resources.Delete.png",
                            ImageAssembly = this.GetType().Assembly,
                            IsVisible = section.IsExpanded,
                            ActionPriceChanged = p => {
                                row.Price = p;
                            },
                            ActionTitleChanged = p => {
                                row.Title = p;
                            },
                            ActionMovedDown = () => {
                                // FindIndex compares by reference. For example, a row at index 2
                                // is moved to index 3 when moved down, or to index 1 when moved
                                // up.
                                var rowIndex = Array.FindIndex(rowsArray, t => t == row);
                                section.MoveRowProvider(row, rowIndex+1);
                                actionReloadPageData();
                            },
                            ActionMovedUp = () => {
                                var rowIndex = Array.FindIndex(rowsArray, t => t == row);
                                section.MoveRowProvider(row, rowIndex-1);
                                actionReloadPageData();
                            },
                            ActionDeleted = () => {
                                section.DeleteRowProvider(row);
                                actionReloadPageData();
                            }
                        });
                    }
                }
            }

            // The order is the add button, then the table header, then the sections with their
            // rows.
            return rows.ToArray();
        }

        #endregion
    }
}

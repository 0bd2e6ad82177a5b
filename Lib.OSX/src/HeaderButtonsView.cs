/*
 * Builds a macOS header bar: a bold, white, centered title with rows of square image buttons along
 * the left and right edges, each button described by a HeaderButtonViewModel. Assigning a left or
 * right view-model array discards that side's buttons and creates one button per model. Each new
 * button gets its array index as its Tag. A click reads the Tag, looks up the model at that index
 * in the current array, and calls its PerformAction. Frames are set by hand, not by autoresizing,
 * whenever Layout or SetFrameSize runs and right after buttons are rebuilt.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Drawing;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
    /// <summary>
    /// Describes one header button: an embedded image resource key, the assembly holding that
    /// image, a tooltip, an enabled flag, and a command that receives State. Constructors that take
    /// a parameterless Action wrap it in a lambda that ignores the state argument.
    /// </summary>
    public class HeaderButtonViewModel
    {
        /// <summary>
        /// Passed to CAButton.SetImageResource together with ResourceKey; the Assembly getter fills
        /// it with this class's assembly when it is null.
        /// </summary>
        private object _assembly;
        private bool _enabled;
        /// <summary>
        /// Starts empty so Tooltip is not null when a ButtonType has no tooltip mapping and no
        /// tooltip is given.
        /// </summary>
        private string _tooltip = string.Empty;

        /// <summary>
        /// Assigning ButtonType sets both ResourceKey and a default tooltip. A null action leaves
        /// CommandAction null, so PerformAction does nothing on click.
        /// </summary>
        public HeaderButtonViewModel(ButtonTypeEnum buttonType, Action action, bool isEnabled = true)
        {
            ButtonType = buttonType;
            if (action != null)
            {
                CommandAction = state => action();
            }
            _enabled = isEnabled;
        }

        /// <summary>
        /// The tooltip is assigned after ButtonType, so the caller's text replaces the default from
        /// the ButtonType mapping; a null tooltip makes Tooltip null.
        /// </summary>
        public HeaderButtonViewModel(ButtonTypeEnum buttonType, Action action, string tooltip, bool enabled = true)
        {
            ButtonType = buttonType;
            if (action != null)
            {
                CommandAction = state => action();
            }
            _tooltip = tooltip;
            _enabled = enabled;
        }

        /// <summary>
        /// The command is stored unwrapped and receives State on each PerformAction. This overload
        /// has no enabled parameter and always enables the button.
        /// </summary>
        public HeaderButtonViewModel(ButtonTypeEnum buttonType, object state, Action<object> commandAction)
        {
            ButtonType = buttonType;
            State = state;
            CommandAction = commandAction;
            _enabled = true;
        }

        /// <summary>
        /// Custom-image overload: ResourceKey is the caller's string and ButtonType is never set,
        /// so no mapped image or tooltip applies. A null assembly falls back to this class's
        /// assembly through the Assembly getter.
        /// </summary>
        public HeaderButtonViewModel(string imageName, object assembly, Action action, string tooltip, bool enabled = true)
        {
            ResourceKey = imageName;
            _assembly = assembly;
            _tooltip = tooltip;
            if (action != null)
            {
                CommandAction = s => action();
            }
            _enabled = enabled;
        }

        public string Tooltip
        {
            get { return _tooltip; }
        }

        public string ResourceKey { get; set; }
        /// <summary>
        /// Lazily caches this class's assembly on first read when no assembly was supplied, so
        /// built-in images resolve from this library.
        /// </summary>
        public object Assembly
        {
            get
            {
                if (_assembly == null)
                {
                    _assembly = this.GetType().Assembly;
                }
                return _assembly;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
        }

        /// <summary>
        /// Write-only property that turns the enum value into an embedded image name and tooltip.
        /// It overwrites both, so anything that must win has to be assigned after it. A value with
        /// no case leaves both unchanged, for example null ResourceKey and empty tooltip in the
        /// first constructor. Setup then adds no image.
        /// </summary>
        public ButtonTypeEnum ButtonType
        {
            set
            {
                switch (value)
                {
                    case ButtonTypeEnum.Add:
                        ResourceKey = "Lib.OSX.Resources.Add.png";
                        _tooltip = "Add";
                        break;
                    case ButtonTypeEnum.Back:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Back";
                        break;
                    case ButtonTypeEnum.Dashboard:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.Sync:
                        ResourceKey = "Lib.OSX.Resources.Sync.png";
                        _tooltip = "Sync";
                        break;
                    case ButtonTypeEnum.Edit:
                        ResourceKey = "Lib.OSX.Resources.Edit.png";
                        _tooltip = "Edit";
                        break;
                    case ButtonTypeEnum.Remove:
                        ResourceKey = "Lib.OSX.Resources.Delete_gray.png";
                        _tooltip = "Remove";
                        break;
                    case ButtonTypeEnum.Email:
                        ResourceKey = "Lib.OSX.Resources.Email.png";
                        _tooltip = "Email";
                        break;
                    case ButtonTypeEnum.Print:
                        ResourceKey = "Lib.OSX.Resources.Print.png";
                        _tooltip = "Print";
                        break;
                    case ButtonTypeEnum.Options:
                        ResourceKey = "Lib.OSX.Resources.Options.png";
                        _tooltip = "Options";
                        break;
                    case ButtonTypeEnum.Commit:
                        ResourceKey = "Lib.OSX.Resources.Done.png";
                        _tooltip = "Commit";
                        break;
                    case ButtonTypeEnum.Sign:
                        ResourceKey = "Lib.OSX.Resources.Sign.png";
                        _tooltip = "Sign";
                        break;
                    case ButtonTypeEnum.YourSolution:
                        ResourceKey = "Lib.OSX.Resources.ic_show_solutions.png";
                        _tooltip = "Your Solutions";
                        break;
                    case ButtonTypeEnum.CustomSolution:
                        ResourceKey = "Lib.OSX.Resources.ic_custom_solutions.png";
                        _tooltip = "Custom Solution";
                        break;
                    case ButtonTypeEnum.Pricing:
                        ResourceKey = "Lib.OSX.Resources.ic_quotes.png";
                        _tooltip = "Pricing";
                        break;
                    case ButtonTypeEnum.Revert:
                        ResourceKey = "Lib.OSX.Resources.Undo.png";
                        _tooltip = "Revert";
                        break;
                    case ButtonTypeEnum.Upload:
                        ResourceKey = "Lib.OSX.Resources.Upload.png";
                        _tooltip = "Upload";
                        break;
                    case ButtonTypeEnum.Download:
                        ResourceKey = "Lib.OSX.Resources.Download.png";
                        _tooltip = "Download";
                        break;
                    case ButtonTypeEnum.Word:
                        ResourceKey = "Lib.OSX.Resources.Word.png";
                        _tooltip = "Email Word";
                        break;
                    // GoBack, BackUp, GO_BACK, BackButton and back are aliases that all produce
                    // the same Back image and "Back" tooltip as Back.
                    case ButtonTypeEnum.GoBack:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Back";
                        break;
                    case ButtonTypeEnum.BackUp:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Back";
                        break;
                    case ButtonTypeEnum.GO_BACK:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Back";
                        break;
                    case ButtonTypeEnum.BackButton:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Back";
                        break;
                    case ButtonTypeEnum.back:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Back";
                        break;
                    // Clients, Cancel and Close reuse the Back arrow image but keep their own
                    // tooltips.
                    case ButtonTypeEnum.Clients:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Clients";
                        break;
                    case ButtonTypeEnum.Cancel:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Cancel";
                        break;
                    case ButtonTypeEnum.Close:
                        ResourceKey = "Lib.OSX.Resources.Back.png";
                        _tooltip = "Close";
                        break;
                    // GoHome, Menu, the Dashboard variants, Pie, ShowMenu and Illustration all
                    // reuse Dashboard.png. Only the tooltip text tells them apart.
                    case ButtonTypeEnum.GoHome:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Home";
                        break;
                    case ButtonTypeEnum.Menu:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Menu";
                        break;
                    case ButtonTypeEnum.Dasboard:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.DetailFlag:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.DashboardUp:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.MODE_HOME_BUTTON:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.HomePage:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Home";
                        break;
                    case ButtonTypeEnum.home:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.Pie:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Dashboard";
                        break;
                    case ButtonTypeEnum.ShowMenu:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Menu";
                        break;
                    case ButtonTypeEnum.Illustration:
                        ResourceKey = "Lib.OSX.Resources.Dashboard.png";
                        _tooltip = "Illustration";
                        break;
                    case ButtonTypeEnum.OptionUp:
                        ResourceKey = "Lib.OSX.Resources.Options.png";
                        _tooltip = "Options";
                        break;
                    case ButtonTypeEnum.options:
                        ResourceKey = "Lib.OSX.Resources.Options.png";
                        _tooltip = "Options";
                        break;
                    case ButtonTypeEnum.Settings:
                        ResourceKey = "Lib.OSX.Resources.Options.png";
                        _tooltip = "Settings";
                        break;
                    case ButtonTypeEnum.MODE_DATA_ENTRY:
                        ResourceKey = "Lib.OSX.Resources.Edit.png";
                        _tooltip = "Data Entry";
                        break;
                    case ButtonTypeEnum.Forward:
                        ResourceKey = "Lib.OSX.Resources.Right-arrow-black.png";
                        _tooltip = "Forward";
                        break;
                    // Calculator and CustomPlan map to exactly the same image and tooltip as
                    // Pricing and CustomSolution.
                    case ButtonTypeEnum.Calculator:
                        ResourceKey = "Lib.OSX.Resources.ic_quotes.png";
                        _tooltip = "Pricing";
                        break;
                    case ButtonTypeEnum.CustomPlan:
                        ResourceKey = "Lib.OSX.Resources.ic_custom_solutions.png";
                        _tooltip = "Custom Solution";
                        break;
                    // Done, Save and Commit share Done.png; New shares Add.png with Add.
                    case ButtonTypeEnum.Done:
                        ResourceKey = "Lib.OSX.Resources.Done.png";
                        _tooltip = "Done";
                        break;
                    case ButtonTypeEnum.Save:
                        ResourceKey = "Lib.OSX.Resources.Done.png";
                        _tooltip = "Save";
                        break;
                    case ButtonTypeEnum.EditSign:
                        ResourceKey = "Lib.OSX.Resources.Sign.png";
                        _tooltip = "Sign";
                        break;
                    case ButtonTypeEnum.WordEmail:
                        ResourceKey = "Lib.OSX.Resources.Word.png";
                        _tooltip = "Email Word";
                        break;
                    case ButtonTypeEnum.New:
                        ResourceKey = "Lib.OSX.Resources.Add.png";
                        _tooltip = "New";
                        break;
                }
            }
        }

        /// <summary>
        /// The argument handed to CommandAction. Only the state-taking constructor sets it at
        /// creation, but callers may assign it later through this public setter.
        /// </summary>
        public object State { get; set; }

        /// <summary>
        /// Reads CommandAction into a local once, then null-checks and invokes that same delegate.
        /// </summary>
        public void PerformAction()
        {
            var action = CommandAction;
            if (action != null)
            {
                action(State);
            }
        }

        /// <summary>
        /// True only when State is non-null. PerformAction does not call it, and it looks at
        /// neither CommandAction nor Enabled.
        /// </summary>
        public bool CanPerformAction()
        {
            return State != null;
        }

        /// <summary>
        /// The setter is private, so the command is fixed once a constructor has run.
        /// </summary>
        public Action<object> CommandAction { get; private set; }
    }

    /// <summary>
    /// Custom view for a common header bar w/large centered title and some optional buttons on the left and right
    /// </summary>
    [Register("HeaderButtonsView")]
    public class HeaderButtonsView : CABackgroundColorView
    {
        /// <summary>
        /// Parallel to the matching view-model arrays: the button at index i, Tag i, shows and
        /// triggers the model at index i.
        /// </summary>
        private CAButton[] _rightHeaderButtons;
        private CAButton[] _leftHeaderButtons;

        private HeaderButtonViewModel[] _rightHeaderButtonViewModels;
        private HeaderButtonViewModel[] _leftHeadeButtonViewModels;

        /// <summary>
        /// Kept as fields so the delegate instance subscribed in a Build method is the one
        /// unsubscribed when the buttons are rebuilt.
        /// </summary>
        private EventHandler _rightHeaderButtonClickedHandler;
        private EventHandler _leftHeaderButtonClickedHandler;

        /// <summary>
        /// Both constructors run Initialize, whether the view is created in code or from a native
        /// handle.
        /// </summary>
        public HeaderButtonsView()
        {
            Initialize();
        }

        public HeaderButtonsView(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Created in Initialize and never replaced, so Title and LayoutAllView can rely on it
        /// after construction.
        /// </summary>
        public NSTextField LabelTitle { get; private set; } // the title in the center

        /// <summary>
        /// The setter rebuilds the right-hand buttons at once, even when the same array is assigned
        /// again. Changing an element inside the array does not rebuild; RefreshRightButton
        /// reapplies one model to its existing button.
        /// </summary>
        public HeaderButtonViewModel[] RightHeaderButtonViewModels
        {
            get
            {
                return _rightHeaderButtonViewModels;
            }
            set
            {
                _rightHeaderButtonViewModels = value;
                BuildRightHeaderButtons();
            }
        }

        /// <summary>
        /// Same rebuild-on-assign behavior as RightHeaderButtonViewModels, for the left-hand row.
        /// </summary>
        public HeaderButtonViewModel[] LeftHeaderButtonViewModels
        {
            get
            {
                return _leftHeadeButtonViewModels;
            }
            set
            {
                _leftHeadeButtonViewModels = value;
                BuildLeftHeaderButtons();
            }
        }

        /// <summary>
        /// The handler fields are filled before any button can be built, so every Build method
        /// subscribes a non-null delegate.
        /// </summary>
        private void Initialize()
        {
            _rightHeaderButtonClickedHandler = OnRightHeaderButtonClicked;
            _leftHeaderButtonClickedHandler = OnLeftHeaderButtonClicked;
            // initialize the title
            LabelTitle = new NSTextField(new RectangleF(0, 0, 100, 100))
            {
                Editable = false,
                Selectable = false,
                Enabled = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.BoldSystemFontOfSize(16f),
                TextColor = NSColor.White,
                BackgroundColor = NSColor.Clear,
                DrawsBackground = false,
                Bordered = false,
                StringValue = "Title"
            };
            // The 100x100 starting frame is temporary; LayoutAllView resizes and centers the title
            // on the first layout with non-empty bounds.
            AddSubview(LabelTitle);

            // Autoresizing is off; every subview frame comes from LayoutAllView and the Layout
            // methods for each side.
            AutoresizesSubviews = false;
        }

        /// <summary>
        /// Re-runs the manual layout on each AppKit layout pass, after the base implementation.
        /// </summary>
        public override void Layout()
        {
            base.Layout();

            LayoutAllView();
        }

        /// <summary>
        /// Also lays out on frame size changes, so the title and buttons follow a resize even when
        /// no layout pass is scheduled.
        /// </summary>
        public override void SetFrameSize(SizeF newSize)
        {
            base.SetFrameSize(newSize);

            LayoutAllView();
        }

        /// <summary>
        /// Skips work while bounds are empty, for example before the view is sized. The title gets
        /// the full bounds, shrinks to its text, then is centered with coordinates truncated to
        /// whole points. Example: bounds 400x44 and fitted text 120x20 give a title frame of (140,
        /// 12, 120, 20). The title is not moved away from the buttons, so a wide title and many
        /// buttons can overlap.
        /// </summary>
        private void LayoutAllView()
        {
            RectangleF bounds = Bounds;
            if (bounds.IsEmpty || LabelTitle == null)
                return;

            LabelTitle.Frame = bounds;
            LabelTitle.SizeToFit();

            var fitTitleSize = LabelTitle.Bounds.Size;
            var titleFrame = new RectangleF((int)((bounds.Width - fitTitleSize.Width) / 2), (int)((bounds.Height - fitTitleSize.Height) / 2), (int)fitTitleSize.Width, (int)fitTitleSize.Height);
            LabelTitle.Frame = titleFrame;

            LayoutRightHeaderButtons();
            LayoutLeftHeaderButtons();
        }

        /// <summary>
        /// Buttons are squares whose side equals the bar height. They are placed from the right
        /// edge leftward, starting with the last array element, so the array's order is the visual
        /// left-to-right order. Example: width 400, height 44, two buttons gives index 1 at x=356
        /// and index 0 at x=312.
        /// </summary>
        private void LayoutRightHeaderButtons()
        {
            RectangleF bounds = Bounds;
            if (bounds.IsEmpty || _rightHeaderButtons == null || _rightHeaderButtons.Length == 0)
                return;

            float btnSize = bounds.Height;  // header buttons are square
            RectangleF btnFrame = new RectangleF(bounds.Width - btnSize, 0, btnSize, btnSize);
            for (int i = _rightHeaderButtons.Length - 1; i >= 0; i--)
            {
                var btn = _rightHeaderButtons[i];
                btn.Frame = btnFrame;
                btnFrame.X -= btnSize;
            }
        }

        /// <summary>
        /// Left buttons start at x=0 with the first array element and step right by the bar height.
        /// Example: height 44 places index 0 at 0, index 1 at 44 and index 2 at 88.
        /// </summary>
        private void LayoutLeftHeaderButtons()
        {
            RectangleF bounds = Bounds;
            if (bounds.IsEmpty || _leftHeaderButtons == null || _leftHeaderButtons.Length == 0)
                return;

            float btnSize = bounds.Height;  // header buttons are square
            RectangleF btnFrame = new RectangleF(0, 0, btnSize, btnSize);
            for (int i = 0; i < _leftHeaderButtons.Length; i++)
            {
                var btn = _leftHeaderButtons[i];
                btn.Frame = btnFrame;
                btnFrame.X += btnSize;
            }
        }

        /// <summary>
        /// Old buttons are unsubscribed and removed from the view before the array is dropped. A
        /// null or empty model array leaves the right side with no buttons. Each new button's Tag
        /// is its index, so OnRightHeaderButtonClicked can find its model. The layout call at the
        /// end gives the buttons frames right away instead of waiting for the next layout pass.
        /// </summary>
        private void BuildRightHeaderButtons()
        {
            if (_rightHeaderButtons != null)
            {
                foreach (var button in _rightHeaderButtons)
                {
                    button.Clicked -= _rightHeaderButtonClickedHandler;
                    button.RemoveFromSuperview();
                }
                _rightHeaderButtons = null;
            }
            if (_rightHeaderButtonViewModels == null || _rightHeaderButtonViewModels.Length == 0)
            {
                return;
            }

            // build and create
            _rightHeaderButtons = new CAButton[_rightHeaderButtonViewModels.Length];
            for (int idx = 0; idx < _rightHeaderButtons.Length; idx++)
            {
                var newButton = new CAButton();
                newButton.Tag = idx;
                newButton.Clicked += _rightHeaderButtonClickedHandler;
                newButton.TranslatesAutoresizingMaskIntoConstraints = false;
                Setup(newButton, _rightHeaderButtonViewModels[idx]);
                _rightHeaderButtons[idx] = newButton;
                AddSubview(newButton);
            }

            LayoutRightHeaderButtons();
        }

        /// <summary>
        /// Mirrors BuildRightHeaderButtons for the left side: detach old buttons, stop on a null or
        /// empty model array, create one tagged button per model, then lay out.
        /// </summary>
        private void BuildLeftHeaderButtons()
        {
            if (_leftHeaderButtons != null)
            {
                foreach (var button in _leftHeaderButtons)
                {
                    button.Clicked -= _leftHeaderButtonClickedHandler;
                    button.RemoveFromSuperview();
                }
                _leftHeaderButtons = null;
            }
            if (_leftHeadeButtonViewModels == null || _leftHeadeButtonViewModels.Length == 0)
            {
                return;
            }

            // build and create
            _leftHeaderButtons = new CAButton[_leftHeadeButtonViewModels.Length];
            for (int idx = 0; idx < _leftHeadeButtonViewModels.Length; idx++)
            {
                var newButton = new CAButton();
                newButton.Tag = idx;
                newButton.Clicked += _leftHeaderButtonClickedHandler;
                newButton.TranslatesAutoresizingMaskIntoConstraints = false;
                Setup(newButton, _leftHeadeButtonViewModels[idx]);
                _leftHeaderButtons[idx] = newButton;
                AddSubview(newButton);
            }

            LayoutLeftHeaderButtons();
        }

        /// <summary>
        /// Indexes the current right model array with the sender's Tag. This matches because
        /// assigning a new array rebuilds the buttons and their tags. A model with a null
        /// CommandAction does nothing.
        /// </summary>
        private void OnRightHeaderButtonClicked(object sender, EventArgs e)
        {
            var viewModel = RightHeaderButtonViewModels[((CAButton)sender).Tag];
            viewModel.PerformAction();
        }

        /// <summary>
        /// Same lookup as the right-side handler, using LeftHeaderButtonViewModels.
        /// </summary>
        private void OnLeftHeaderButtonClicked(object sender, EventArgs e)
        {
            var viewModel = LeftHeaderButtonViewModels[((CAButton)sender).Tag];
            viewModel.PerformAction();
        }

        /// <summary>
        /// Copies one model onto one button. The image is set only when ResourceKey is non-null, so
        /// a null key leaves whatever image the button already shows. The padding comes from the
        /// shared toolbar inset constant.
        /// </summary>
        private void Setup(CAButton button, HeaderButtonViewModel buttonModel)
        {
            if (buttonModel.ResourceKey != null)
            {
                button.SetImageResource(buttonModel.ResourceKey, buttonModel.Assembly);
            }
            button.Insets = CommonResources.Sizes.INSETS_BTN_TOOLBAR;
            button.ToolTip = buttonModel.Tooltip;
            button.Enabled = buttonModel.Enabled;
        }

        /// <summary>
        /// Reapplies the model at index to its existing button, for example after a model's State
        /// changed or ResourceKey was reassigned. No bounds or null check is done: an out-of-range
        /// index throws IndexOutOfRangeException, and a side with no buttons throws
        /// NullReferenceException.
        /// </summary>
        public void RefreshLeftButton(int index)
        {
            Setup(_leftHeaderButtons[index], LeftHeaderButtonViewModels[index]);
        }

        /// <summary>
        /// Right-side counterpart of RefreshLeftButton, with the same missing index checks.
        /// </summary>
        public void RefreshRightButton(int index)
        {
            Setup(_rightHeaderButtons[index], RightHeaderButtonViewModels[index]);
        }
        /// <summary>
        /// Unlike the Refresh methods, returns null instead of throwing when there are no buttons
        /// or the index is out of range.
        /// </summary>
        public CAButton RightButtonAtIndex(int index)
        {
            if (_rightHeaderButtons == null || index < 0 || index >= _rightHeaderButtons.Length)
                return null;

            return _rightHeaderButtons[index];
        }
        /// <summary>
        /// Left-side counterpart of RightButtonAtIndex, returning null for a missing or
        /// out-of-range button.
        /// </summary>
        public CAButton LeftButtonAtIndex(int index)
        {
            if (_leftHeaderButtons == null || index < 0 || index >= _leftHeaderButtons.Length)
                return null;

            return _leftHeaderButtons[index];
        }

        /// <summary>
        /// Reads and writes the label text directly. The fitted size and centering are computed
        /// only in LayoutAllView, so new text is re-centered on the next Layout or SetFrameSize.
        /// </summary>
        public string Title
        {
            get
            {
                return LabelTitle.StringValue;
            }
            set
            {
                LabelTitle.StringValue = value;
            }
        }
    }
}

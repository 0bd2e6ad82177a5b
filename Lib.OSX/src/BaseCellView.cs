/*
 * Base for the cell views: it builds a fixed frame with a faint bottom rule, a content area for
 * subclass controls and a hint button at the far right, then hands the content area to the
 * subclass's Initialize. Assigning Field sets the view Identifier from the field's CellId, shows
 * or hides the rule and the hint button, and then calls the subclass's UpdateField. The generic
 * subclass adds TypedField, a cast of Field to the subclass's field type.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Drawing;

namespace Lib.OSX
{
    public abstract class BaseCellView : NSView
    {
        public const float CsDefaultHeight = 42; 
        public const float StandardWidth = 180;

        BaseCellField _field;
        BNSButton _btnHint;

        protected abstract void UpdateField();
        protected abstract void Initialize(NSBackgroundView contentView);

        /// <summary>
        /// DefaultHeight must be set before InitializeBaseView, which sizes the frame from it, and
        /// before Initialize, where subclasses such as BaseActionCellView read it.
        /// </summary>
        public BaseCellView()
        {
            DefaultHeight = CsDefaultHeight;
            InitializeBaseView();
            Initialize(ContentView);
        }

        public BaseCellField Field
        { 
            get { return _field; }
            set 
            { 
                // Null skips only the Identifier step. BaseUpdateField still reads Field's
                // members, so a non-null field is expected.
                _field = value;
                if (_field != null)
                    Identifier = _field.CellId;
                BaseUpdateField(); 
            }
        }

        protected NSFont DefaultFont { get { return PlatformUtils.DefaultFont(); } }

        public float DefaultHeight { get; protected set; }
        public NSBackgroundView BottomLineView { get; private set; }
        protected NSBackgroundView ContentView { get; private set; }


        void InitializeBaseView()
        {
            // Inicializo el Frame por defecto
            Frame = new RectangleF(0f, 0f, 900f, DefaultHeight);

            // Inicializo la linea de color de fondo
            BottomLineView = new NSBackgroundView() { BackgroundColor = NSColor.FromWhite(0f, 0.1f) };
            BottomLineView.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(BottomLineView);
            // The rule sits on the bottom edge and spans from the left edge to 24 points short of
            // the right edge, which leaves the hint button's column clear. FromWhite(0, 0.1) makes
            // it black at 10% opacity.
            AddConstraints(
                NSLayoutConstraint.Create(BottomLineView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(BottomLineView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -24),
                NSLayoutConstraint.Create(BottomLineView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0));
            BottomLineView.AddConstraint(ConstraintFactory.StaticHeight(BottomLineView, 0.5f));

            ContentView = new NSBackgroundView();
            ContentView.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(ContentView);
            // The content area is inset 10 points on the left and 34 on the right and ends at the
            // rule's top. In the initial 900-point frame it spans x 10 to 866, ending 10 points
            // before the hint button's 24-point column at 876.
            AddConstraints(
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -34),
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, BottomLineView, NSLayoutAttribute.Top, 1, 0));

            // Inicializo el boton de hint
            _btnHint = new BNSButton() { TranslatesAutoresizingMaskIntoConstraints = false };
            string imageKey = "Lib.OSX.Resources." + "Hint_Red.png";
            // GetType() returns the runtime subclass, so the image is looked up in the assembly
            // that defines the concrete cell view, not necessarily this one.
            _btnHint.SetImageResource(imageKey, GetType().Assembly);
            _btnHint.Clicked += HandleBtnHintClicked;
            AddSubview(_btnHint);
            _btnHint.AddConstraint(ConstraintFactory.StaticHeight(_btnHint, 24));
            AddConstraints(
                ConstraintFactory.CenterY(_btnHint, this),
                ConstraintFactory.PaddingRight(_btnHint, this, 0),
                NSLayoutConstraint.Create(_btnHint, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, -24));
        }

        #region Update Fields
        void BaseUpdateField()
        {
            BottomLineView.Hidden = !Field.BottomLineVisible;
            _btnHint.Hidden = Field.Hint == null;

            UpdateField();
        }

        void HandleBtnHintClicked(object sender, NSEvent e)
        {
            // Checked again at click time because Field can be reassigned after the button was
            // shown.
            if (Field.Hint != null)
                HintController.Shared.ShowModal(Window, Field.TintColor, Field.Hint);
        }
        #endregion
    }

    public abstract class BaseCellView<T> : BaseCellView where T : BaseCellField
    {
        protected BaseCellView() : base()
        {
        }

        /// <summary>
        /// A direct cast: a field of another type throws InvalidCastException, and a null Field
        /// gives null.
        /// </summary>
        public T TypedField { get { return (T)Field; } }
    }
}

/*
 * Wraps one OptionsAuditRiskType for an options row: each property reads and writes straight
 * through to Model and raises a change only when the new value differs.
 */
using MonoMac.Foundation;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class AuditRiskTypeViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		public AuditRiskTypeViewModel (OptionsAuditRiskType model)
		{
			Model = model;
		}

		public string Name {
			get { return Model.Name; }
			set {
				if (value == Model.Name)
					return;

				Model.Name = value;
				RaisePropertyChanged (nameof (Name));
			}
		}

		public int Value {
			get { return Model.Value; }
			set {
				if (value == Model.Value)
					return;

				Model.Value = value;
				// Unlike Name and FPAText, a Value change is reported under the base's
				// ValueProperty name.
				RaisePropertyChanged (ValueProperty);
			}
		}

		public string FPAText {
			get { return Model.FPAText; }
			set {
				if (value == Model.FPAText)
					return;

				Model.FPAText = value;
				RaisePropertyChanged (nameof (FPAText));
			}
		}

		public OptionsAuditRiskType Model { get; set; }

		public float RowHeight => 70.0f;
	}
}

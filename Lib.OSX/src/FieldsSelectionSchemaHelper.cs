/*
 * Builds field models from selection schema items and ties each one to a single object. String
 * items become EntryField, string-option items ComboboxField, and date items DateField. Each field
 * is filled from the item's PropertyGetter and, once built, writes user changes back through
 * PropertySetter, so the object is edited in place. Every field's Tag holds its schema item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Selection;

namespace Lib.OSX
{
	public static class FieldsSelectionSchemaHelper
	{
		public static ViewModelField[] CreateFields<TClass>(IEnumerable<SelectionSchemaItem<TClass>> schemas
		, TClass objValue) where TClass : class, new()
		{
			// A null schema list yields null rather than an empty array.
			if (schemas == null)
				return null;
			List<ViewModelField> fields = new List<ViewModelField>();
			foreach(SelectionSchemaItem<TClass> schemaField in schemas)
			{
				ViewModelField field = CreateField(schemaField, objValue);
				field.Tag = schemaField;
				fields.Add(field);
			}
			return fields.ToArray();
		} 

		private static ViewModelField CreateField<TClass>(SelectionSchemaItem<TClass> schemaField, TClass objValue) where TClass : class, new()
		{
			// Item types are tested in order: string, then string-option, then date.
			StringSelectionSchemaItem<TClass> stringSchema = schemaField as StringSelectionSchemaItem<TClass>;
			if (stringSchema != null)
			{
				return CreateFieldForStringSchemaItem(stringSchema, objValue);
			}
			StringOptionSelectionSchemaItem<TClass> stringOptionSchema = schemaField as StringOptionSelectionSchemaItem<TClass>;
			if (stringOptionSchema != null)
			{
				return CreateFieldForStringOptionSlectionSchemaItem(stringOptionSchema, objValue);
			}
			if (schemaField is DateSelectionSchemaItem<TClass>)
			{
				return CreateFieldForDateTimeSchemaItem((DateSelectionSchemaItem<TClass>)schemaField, objValue);
			}
			return null;
		}

		private static ViewModelField CreateFieldForDateTimeSchemaItem<TClass>(DateSelectionSchemaItem<TClass> schemaField, TClass objValue) where TClass : class, new()
		{
			DateField dateField = new DateField
			{
				Title = schemaField.Name,
				DateTime = schemaField.PropertyGetter(objValue),
				Tag = schemaField
			};

			// The handler is attached before the default is applied. A getter returning null
			// therefore sets the field to DateTime.Now, and that time is immediately written into
			// the object through the setter.
			dateField.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == DateField.DateTimeProperty)
					{
						schemaField.PropertySetter(objValue, ((DateField)sender).DateTime);
					}
				};

			if (!dateField.DateTime.HasValue)
				dateField.DateTime = DateTime.Now;
			
			return dateField;
		}

		private static ViewModelField CreateFieldForStringSchemaItem<TClass>(StringSelectionSchemaItem<TClass> schemaField, TClass objValue) where TClass : class, new()
		{
			EntryField entryField = new EntryField()
			{
				Title = schemaField.Name,
				Value = schemaField.PropertyGetter(objValue),
				IsRequired = !schemaField.Optional,
				Tag = schemaField
			};

			entryField.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == EntryField.ValueProperty)
					{
						schemaField.PropertySetter(objValue, ((EntryField)sender).Value);
					}
				};
			return entryField;
		}

		private static ViewModelField CreateFieldForStringOptionSlectionSchemaItem<TClass>(StringOptionSelectionSchemaItem<TClass> schemaField, TClass objValue) where TClass : class, new()
		{
			ComboboxField comboboxField = new ComboboxField()
			{
				UpdateModelToFieldAction = f =>
				{
					ComboboxField field = (ComboboxField)f;
					field.Title = schemaField.Name;
					field.Value = schemaField.PropertyGetter(objValue);
					field.ValueOptions = schemaField.Options;
					field.IsRequired = !schemaField.Optional;
					field.Tag = schemaField;
				}
			};
			comboboxField.UpdateModelToField();

			comboboxField.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == ComboboxField.ValueProperty)
					{
						// The value is cast to string, so option values must be strings or null.
						schemaField.PropertySetter(objValue, (string)((ComboboxField)sender).Value);
					}
				};
			return comboboxField;
		}
	}
}

/*
 * Turns dynamic form field descriptions into Xamarin.Forms controls and clears their entered
 * values. GenerateField reads a field's Type string, ignoring case, and hands the field to one
 * builder per type. Each builder makes the field model the control's BindingContext, so the
 * control's properties follow the model's Value, Title, Required and other properties through data
 * binding. Where a binding is TwoWay, what the user enters is written back into the same model
 * object. CleanFields later works on those same model objects and resets their Value properties in
 * place.
 */
using ActivityManager.Core.Converters;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.UI.CustomControls.Shared;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    /// <summary>
    /// All members are static and keep no state of their own, so any field data lives only in the
    /// DynamicFieldModel objects passed in.
    /// </summary>
    public static class ExtendedBuildView
    {
        /// <summary>
        /// Matching uses ToUpper, so "datePicker" and "DATEPICKER" both reach
        /// CreateDatePickerField; callers must be ready for a null result.
        /// </summary>
        public static View GenerateField(DynamicFieldModel field)
        {
            // This check comes first because calling ToUpper on a null Type would throw; a null or
            // empty Type yields no control.
            if (string.IsNullOrEmpty(field.Type))
            {
                return null;
            }

            switch (field.Type.ToUpper())
            {
                case "TEXT":
                    return CreateTextFieldAsync(field);
                case "TEXTAREA":
                    return CreateTextAreaFieldAsync(field);
                case "LABEL":
                    return CreateLabelField(field);
                case "DATEPICKER":
                    return CreateDatePickerField(field);
                case "DATERANGEPICKER":
                    return CreateDateRangePickerField(field);
                case "DROPDOWN":
                    return CreateDropDownField(field);
                case "SIGNATURE":
                    return CreateSignatureField(field);
                case "CALENDAR":
                    return CreateCalendarField(field);
                case "TIMEPICKER":
                    return CreateTimePickerField(field);
                case "QUESTION":
                    return CreateQuestionField(field);
            }

            // A type name that matches none of the cases, such as "CHECKBOX", also yields null
            // rather than an exception.
            return null;
        }

		/// <summary>
		/// QuestionConverter sits on the TwoWay Value binding, so it converts values going into the
		/// control and values going back to the model.
		/// </summary>
		private static View CreateQuestionField(DynamicFieldModel field)
        {
            var control = new QuestionControl
            {
                BindingContext = field
			};

            control.SetBinding(QuestionControl.ValueProperty,
                               "Value",
                               BindingMode.TwoWay,
                               new QuestionConverter());

			// OneWay means the model decides whether the question is required, and the control
			// never changes that flag.
			control.SetBinding(QuestionControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);
            return control;
        }

        /// <summary>
        /// Unlike the text builders, this one sets no AutomationId and binds Title TwoWay.
        /// </summary>
        private static DynamicCalendarControl CreateCalendarField(DynamicFieldModel field)
        {
            var control = new DynamicCalendarControl
            {
                BindingContext = field
            };
            control.SetBinding(DynamicCalendarControl.ValueProperty,
                               "Value",
                               BindingMode.TwoWay);

            control.SetBinding(DynamicCalendarControl.TitleProperty,
                               "Title",
                               BindingMode.TwoWay);

            control.SetBinding(DynamicCalendarControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);
            return control;
        }

        /// <summary>
        /// The time picker binds Value TwoWay and then gives the control a starting time, taken
        /// from the model when it has one.
        /// </summary>
        private static TimePickerControl CreateTimePickerField(DynamicFieldModel field)
        {
            var control = new TimePickerControl
            {
                BindingContext = field
            };
            control.SetBinding(TimePickerControl.ValueProperty,
                               "Value",
                               BindingMode.TwoWay);

            control.SetBinding(TimePickerControl.TitleProperty,
                               "Title",
                               BindingMode.TwoWay);

            control.SetBinding(TimePickerControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);

            // Only a boxed TimeSpan is copied; any other type, such as a string, takes the default
            // branch.
            if(field.Value != null && field.Value is System.TimeSpan)
            {
                control.Value = (System.TimeSpan)field.Value;
            }
            else
            {
                // Hours, minutes, seconds: a missing or non-TimeSpan value starts the picker at
                // 09:00:00.
                control.Value = new System.TimeSpan(9, 0, 0);
            }

            return control;
        }

        private static SignaturePadControl CreateSignatureField(DynamicFieldModel field)
        {
            var control = new SignaturePadControl
            {
                BindingContext = field
            };
			// A string value is replaced in the model by its UTF-8 bytes before binding, so the
			// control gets a byte array. For example, "abc" becomes three bytes, and the model
			// keeps the bytes afterwards.
			if (field.Value is string)
				field.Value = Encoding.UTF8.GetBytes((string)field.Value);

			control.SetBinding(SignaturePadControl.ValueProperty,
                               "Value",
                               BindingMode.TwoWay);

            control.SetBinding(SignaturePadControl.TitleProperty,
                               "Title",
                               BindingMode.TwoWay);

            control.SetBinding(SignaturePadControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);
            return control;
        }

        /// <summary>
        /// The model's Value holds the selected index, while the list of choices comes from
        /// InputValues through DropdownConfigurationConverter.
        /// </summary>
        private static DropdownControl CreateDropDownField(DynamicFieldModel field)
        {
            var control = new DropdownControl
            {
                BindingContext = field
            };

			control.SetBinding(DropdownControl.SelectedIndexProperty,
                               "Value",
                               BindingMode.TwoWay);
            control.SetBinding(DropdownControl.InputValuesProperty,
                               "InputValues",
                               BindingMode.OneWay,
                               new DropdownConfigurationConverter());

            // No mode is given here, so the bindable property's own default binding mode applies.
            control.SetBinding(DropdownControl.TitleProperty,
                               "Title");

            control.SetBinding(DropdownControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);
			// The title size is a fixed 16 set directly on the control, not bound, so the model
			// cannot change it.
			control.SetValue(DropdownControl.TitleSizeProperty,
							   16d);

			return control;
        }

        /// <summary>
        /// AutomationId is copied once from field.Id and is not bound, so a later change to Id does
        /// not reach the control.
        /// </summary>
        private static EntryControl CreateTextFieldAsync(DynamicFieldModel field)
        {
            var control = new EntryControl
            {
                BindingContext = field,
				AutomationId = field.Id
            };

            control.SetBinding(EntryControl.ValueProperty,
                               "Value",
                               BindingMode.TwoWay);
            control.SetBinding(EntryControl.TitleProperty,
                               "Title");
            // Configuration is bound with the default mode and passed to the control unconverted.
            control.SetBinding(EntryControl.ConfigurationProperty,
                               "Configuration");

            control.SetBinding(EntryControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);
			return control;
        }

        /// <summary>
        /// Built the same way as the single-line text field, with the same five model properties.
        /// </summary>
        private static TextAreaControl CreateTextAreaFieldAsync(DynamicFieldModel field)
        {
            var control = new TextAreaControl
            {
                BindingContext = field,
				AutomationId = field.Id
            };

            control.SetBinding(TextAreaControl.ValueProperty,
                               "Value",
                               BindingMode.TwoWay);

            control.SetBinding(TextAreaControl.TitleProperty,
                               "Title");

            control.SetBinding(TextAreaControl.ConfigurationProperty,
                               "Configuration");

            control.SetBinding(TextAreaControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);
			return control;
        }

        /// <summary>
        /// The label binds neither Required nor Configuration.
        /// </summary>
        private static LabelControl CreateLabelField(DynamicFieldModel field)
        {
            var control = new LabelControl
            {
                BindingContext = field,
				AutomationId = field.Id
            };

            control.SetBinding(LabelControl.ValueProperty,
                               "Value");

            // The control's Title is bound to the model's IsTitle, not to its Title.
            control.SetBinding(LabelControl.TitleProperty,
                               "IsTitle");

            control.SetBinding(LabelControl.LocalisationKeyProperty,
                               "LocalisationKey");

			return control;
        }

        /// <summary>
        /// Value is bound without an explicit mode, so whether a picked date reaches the model
        /// depends on the default mode of DatePickerControl.ValueProperty.
        /// </summary>
        private static DatePickerControl CreateDatePickerField(DynamicFieldModel field)
        {
            var control = new DatePickerControl
            {
                BindingContext = field,
				AutomationId = field.Id
            };

            control.SetBinding(DatePickerControl.ValueProperty,
                               "Value");

            control.SetBinding(DatePickerControl.TitleProperty,
                               "Title");

            control.SetBinding(DatePickerControl.ConfigurationProperty,
                               "Configuration");

            control.SetBinding(DatePickerControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);

			return control;
        }

        /// <summary>
        /// Same bindings as the single date picker, applied to a DateRangePickerControl.
        /// </summary>
        private static DateRangePickerControl CreateDateRangePickerField(DynamicFieldModel field)
        {
            var control = new DateRangePickerControl
            {
                BindingContext = field,
				AutomationId = field.Id
            };

            control.SetBinding(DateRangePickerControl.ValueProperty,
                               "Value");

            control.SetBinding(DateRangePickerControl.TitleProperty,
                               "Title");

            control.SetBinding(DateRangePickerControl.ConfigurationProperty,
                               "Configuration");

            control.SetBinding(DateRangePickerControl.RequiredProperty,
							   "Required",
							   BindingMode.OneWay);

			return control;
        }
        /// <summary>
        /// The list must not be null, because foreach would throw on it. Text, text-area, label and
        /// dropdown values become an empty string, and both date picker types become null.
        /// Signature, calendar, time picker and question fields, and fields whose Type is null (the
        /// ?. operator gives null, which matches no case), keep their values.
        /// </summary>
        public static void CleanFields(List<DynamicFieldModel> fields)
        {
            foreach (var field in fields)
            {
                switch (field.Type?.ToUpper())
                {
                    case "TEXT":
                        CleanTextField(field);
                        break;
                    // Text areas go through the same reset as single-line text fields.
                    case "TEXTAREA":
                        CleanTextField(field);
                        break;
                    case "LABEL":
                        CleanLabelField(field);
                        break;
                    case "DATEPICKER":
                        CleanDatePickerField(field);
                        break;
                    case "DATERANGEPICKER":
                        CleanDateRangePickerField(field);
                        break;
                    case "DROPDOWN":
                        CleanDropDownField(field);
                        break;
                }
            }
        }

		/// <summary>
		/// A dropdown's Value is its selected index, yet the reset sets it to an empty string
		/// rather than a number.
		/// </summary>
		private static void CleanDropDownField(DynamicFieldModel field)
		{
			field.Value = "";
		}

		private static void CleanTextField(DynamicFieldModel field)
        {
            field.Value = "";
        }

        private static void CleanTextAreaField(DynamicFieldModel field)
        {
            field.Value = "";
        }

        private static void CleanLabelField(DynamicFieldModel field)
        {
            field.Value = "";
        }

        /// <summary>
        /// Date values are reset to null, not an empty string, so the model holds no date at all
        /// afterwards.
        /// </summary>
        private static void CleanDatePickerField(DynamicFieldModel field)
        {
            field.Value = null;
        }

        /// <summary>
        /// A date range is cleared as a whole by setting Value to null, the same way as a single
        /// date.
        /// </summary>
        private static void CleanDateRangePickerField(DynamicFieldModel field)
        {
            field.Value = null;
        }
    }
}

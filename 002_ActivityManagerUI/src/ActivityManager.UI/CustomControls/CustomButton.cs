/*
 * A Xamarin.Forms button that adds settable X and Y double values. Both are stored through
 * bindable properties, so bindings and styles can set them.
 */
using Xamarin.Forms;
namespace ActivityManager.UI.CustomControls
{
	public partial class CustomButton : Button
	{
		public static readonly BindableProperty YProperty = BindableProperty.Create(
			nameof(Y),
			typeof(double),
			typeof(CustomButton),
			default);

		public static readonly BindableProperty XProperty = BindableProperty.Create(
			nameof(X), typeof(double),
			typeof(CustomButton),
			default);

		/// <summary>
		/// Reads and writes go through GetValue and SetValue, so changes from a binding raise
		/// property-changed notifications.
		/// </summary>
		public double Y
		{
			get => (double)GetValue(YProperty);
			set => SetValue(YProperty, value);
		}

		public double X
		{
			get => (double)GetValue(XProperty);
			set => SetValue(XProperty, value);
		}
	}
}

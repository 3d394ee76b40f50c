// Stand-in for OxyPlot.Xamarin.Forms' PlotView: it holds its OxyPlot.Core model and controller and draws nothing.
namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : global::Xamarin.Forms.View
    {
        /// <summary>
        /// The real PlotView's Model property has a change callback that attaches and redraws the
        /// model; this one only stores it.
        /// </summary>
        public static readonly global::Xamarin.Forms.BindableProperty ModelProperty =
            global::Xamarin.Forms.BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), null);

        public static readonly global::Xamarin.Forms.BindableProperty ControllerProperty =
            global::Xamarin.Forms.BindableProperty.Create(nameof(Controller), typeof(IPlotController), typeof(PlotView), null);

        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }
        public IPlotController Controller { get => (IPlotController)GetValue(ControllerProperty); set => SetValue(ControllerProperty, value); }
    }
}

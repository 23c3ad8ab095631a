// Stand-in for System.Windows.Forms.DataVisualization (Mono's throws NotImplementedException as soon
// as a chart area or series is added): only the members UcontrolChart uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control
    {
    }
}

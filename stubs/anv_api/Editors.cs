// Stand-in for NetViewer's plugin API (anv_api), which cannot be had here: its WPF editors.
using System.Windows.Controls;

namespace Sysavik.NetViewer.Plugins.API;

public class IntTextBox : TextBox
{
    public int Value
    {
        get => int.TryParse(Text, out int value) ? value : 0;
        set => Text = value.ToString();
    }
}

public class GeneralPluginEditor : UserControl, IPluginEditor
{
    private readonly IntTextBox edTimeout = new();

    public GeneralPluginEditor()
    {
        Content = edTimeout;
    }

    public void Init(ScannerOptions options)
    {
        edTimeout.Value = options.TimeoutSec;
    }

    public void Apply(ScannerOptions options)
    {
        options.TimeoutSec = edTimeout.Value;
    }
}

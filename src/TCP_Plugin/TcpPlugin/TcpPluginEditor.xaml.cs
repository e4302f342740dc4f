/*
 * Binds the port field to SocketOptions: Init copies the stored port into the field, and Apply
 * writes the edited value back.
 */
using Sysavik.NetViewer.Plugins.API;
using System.Windows.Controls;

namespace Sysavik.NetViewer.Plugins.TCP;

/// <summary>
/// Interaction logic for TcpPluginEditor.xaml
/// </summary>
public partial class TcpPluginEditor : UserControl, IPluginEditor
{
    public TcpPluginEditor()
    {
        InitializeComponent();
    }


    public void Init(ScannerOptions options)
    {
        // Options of any other type throw InvalidCastException here.
        var o = (SocketOptions)options;
        edPort.Value = o.Port;
    }

    public void Apply(ScannerOptions options)
    {
        var o = (SocketOptions)options;
        o.Port = edPort.Value;
    }
}

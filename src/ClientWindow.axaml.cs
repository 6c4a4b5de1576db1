/*
 * Window that only loads its XAML layout, with no further logic.
 */
using Avalonia.Controls;

namespace dmeo040225;

public partial class ClientWindow : Window
{
    public ClientWindow()
    {
        InitializeComponent();
    }
}

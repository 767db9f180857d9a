using IXVEVO.Omen.UpdatesModule.Models;
using IXVEVO.Omen.UpdatesModule.ViewModels;
using System.Windows.Controls;

namespace IXVEVO.Omen.UpdatesModule.Views
{
    /// <summary>
    /// The updates screen. Its view model does the install through UpdatesModel; the region's
    /// navigation reaches the view model's INavigationAware members through the DataContext.
    /// </summary>
    public partial class UpdatesControl : UserControl
    {
        public UpdatesControl()
        {
            InitializeComponent();
            DataContext = new UpdatesControlViewModel(new UpdatesModel());
        }
    }
}

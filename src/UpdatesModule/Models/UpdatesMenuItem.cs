/*
 * Bindable holder for one step's numeric status; setting it raises change notification for bound
 * views.
 */
using Prism.Mvvm;

namespace IXVEVO.Omen.UpdatesModule.Models
{
    public class UpdatesMenuItem : BindableBase
    {
        private int _menuStatus;
        public int MenuStatus
        {
            get { return _menuStatus; }
            set { SetProperty(ref _menuStatus, value); }
        }
    }
}

/*
 * Links a page view model to its MainViewModel. Create builds a DevExpress POCO instance and sets
 * its parent. OnViewLoaded then reads that parent again and registers the instance as the main
 * view model's PageTwoViewModel.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Grid;
using PnToModbusConfigurationTool.Models.Observable;

namespace PnToModbusConfigurationTool.ViewModels {
    public class ModbusParameterSettingViewModel: ViewModelBase {
        public virtual MainViewModel MainVM { get; set; }

      
        [Command]
        public void OnViewLoaded() {
            var parentViewModel = ((ISupportParentViewModel)this).ParentViewModel;
            MainVM = parentViewModel as MainViewModel;
            //VM实例化时间可能晚于View的事件触发时间，担心这种外来引用晚到，而出现的空引用异常，所以采取了这种方式。
            //在view的生命周期事件中方式，出现空引用异常。
            MainVM.PageTwoViewModel = this;
        }

        /// <summary>
        /// Callers use this factory because the constructor is protected, and only the
        /// ViewModelSource-generated subclass gives the virtual properties change notification.
        /// </summary>
        public static ModbusParameterSettingViewModel Create(MainViewModel parentViewModel) {
            var vm=ViewModelSource.Create(()=>new ModbusParameterSettingViewModel());
            vm.MainVM = parentViewModel;
            vm.SetParentViewModel(parentViewModel);
            return vm;
        }

        protected ModbusParameterSettingViewModel() { }

        internal void CleanUp() {
        }
    }
}

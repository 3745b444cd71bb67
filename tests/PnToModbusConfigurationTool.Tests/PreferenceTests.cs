/*
 * Checks that ProgramPreferenceViewModel, resolved through ServiceLocator, is one shared instance
 * per locator provider, is filled from the options held by ProgramPreferenceFactory, and writes
 * edits back to that store. The first test seeds the store, installs a fresh provider and reads
 * the view model back. The second test edits the view model and runs OK, then installs a new
 * provider so that the next resolution has to rebuild the view model from the store. Commands are
 * run by name through the TestBase helpers.
 */
using DevExpress.Mvvm;
using PnToModbusConfigurationTool.AppContext;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.ViewModels;
using Xunit;

namespace PnToModbusConfigurationTool.Tests
{
    public class PreferenceTests : TestBase
    {
        [Fact]
        public void StartHandsOutOnePreferenceViewModelFilledFromTheStoredOptions()
        {
            // The store is seeded before the provider is replaced, so the view model resolved
            // below is built from these values and not from an earlier test's state.
            ProgramPreferenceFactory.Update(new ProgramOptionSave
            {
                Id = 1,
                LoadLastConfig = false,
                ShowDebug = true,
                LastUserConfigSaveLocation = "/saves",
                DefaultConnection = new PnConnectionLayout { IPAddress = "127.0.0.1", Port = 6000 },
                Maximized = false
            });
            // A new provider drops any instance cached by an earlier one, so the next Ioc call
            // creates the view model afresh.
            ServiceLocator.SetLocatorProvider(() => new ServiceLocatorProvider());

            var preference = ServiceLocator.Ioc<ProgramPreferenceViewModel>();

            // Two resolutions from the same provider must give back the same object.
            Assert.Same(preference, ServiceLocator.Ioc<ProgramPreferenceViewModel>());
            Assert.False(preference.LoadLastConfig);
            Assert.True(preference.ShowDebug);
            Assert.Equal("/saves", preference.LastUserConfigSaveLocation);
            Assert.Equal(6000, preference.DefaultConnection.Port);
            // Filling the view model stores nothing less than what was stored.
            var stored = ProgramPreferenceFactory.Open();
            Assert.Equal("127.0.0.1", stored.DefaultConnection.IPAddress);
            Assert.False(stored.Maximized);
        }

        [Fact]
        public void ChangesAreStoredAndReadBackByANewProvider()
        {
            var preference = ServiceLocator.Ioc<ProgramPreferenceViewModel>();
            Execute(preference, "OnViewLoaded");
            // Maximized and HideNewPanel are written straight to the store, outside the view
            // model; the asserts at the end show that OK does not overwrite them with the view
            // model's own copy.
            var window = ProgramPreferenceFactory.Open();
            window.Maximized = false;
            window.HideNewPanel = true;
            ProgramPreferenceFactory.Update(window);
            string closed = null;
            var recipient = new object();
            // The handler captures the message id that OK sends on the "PreferenceWindow" token;
            // GC.KeepAlive at the end keeps the recipient alive in case the messenger holds it
            // weakly.
            Messenger.Default.Register<ToViewMessage>(recipient, "PreferenceWindow", m => closed = m.MsgId.ToString());

            // LoadLastConfig and ShowDebug are stored on change; the others by OK.
            preference.ShowDebug = true;
            preference.DefaultConnection.IPAddress = "10.0.0.9";
            // The nested address edit exists only in the view model until OK runs, so the store
            // still has no address here.
            Assert.Null(ProgramPreferenceFactory.Open().DefaultConnection.IPAddress);
            Execute(preference, "OK");

            // OK sends message id -1 to the preference window.
            Assert.Equal("-1", closed);
            // Replacing the provider forces a new view model, so the asserts below read what OK
            // wrote to the store and not the edited instance.
            ServiceLocator.SetLocatorProvider(() => new ServiceLocatorProvider());
            var reread = ServiceLocator.Ioc<ProgramPreferenceViewModel>();
            Assert.NotSame(preference, reread);
            Assert.True(reread.ShowDebug);
            Assert.Equal("10.0.0.9", reread.DefaultConnection.IPAddress);
            var stored = ProgramPreferenceFactory.Open();
            Assert.False(stored.Maximized);
            Assert.True(stored.HideNewPanel);
            GC.KeepAlive(recipient);
        }
    }
}

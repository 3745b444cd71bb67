using LiteDB;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.ViewModels;

namespace PnToModbusConfigurationTool.AppContext
{
    /// <summary>
    /// Stores the one ProgramOptionSave document in ProgramOption.db, in the working directory.
    /// </summary>
    public static class ProgramPreferenceFactory
    {
        private const string DatabaseFile = "ProgramOption.db";
        private static readonly object _locker = new object();

        /// <summary>
        /// The stored options, or null when none are stored.
        /// </summary>
        public static ProgramOptionSave Open()
        {
            lock (_locker)
            {
                using var db = new LiteDatabase(DatabaseFile);
                return db.GetCollection<ProgramOptionSave>().FindAll().FirstOrDefault();
            }
        }

        public static ProgramOptionSave CreateOrOpen()
        {
            var save = Open();
            if (save == null)
            {
                save = new ProgramOptionSave() { Id = 1 };
                Update(save);
            }
            return save;
        }

        public static void Update(ProgramOptionSave save)
        {
            lock (_locker)
            {
                using var db = new LiteDatabase(DatabaseFile);
                db.GetCollection<ProgramOptionSave>().Upsert(save);
            }
        }

        /// <summary>
        /// Stores the view model's values; Maximized and HideNewPanel keep their stored values.
        /// </summary>
        public static void SaveOrUpdate(ProgramPreferenceViewModel viewModel)
        {
            var save = CreateOrOpen();
            save.LoadLastConfig = viewModel.LoadLastConfig;
            save.LastOpenProfinetFileLocation = viewModel.LastOpenProfinetFileLocation;
            save.LastUserConfigSaveLocation = viewModel.LastUserConfigSaveLocation;
            save.LastUserConfigOpenLocation = viewModel.LastUserConfigOpenLocation;
            save.DefaultConnection = viewModel.DefaultConnection;
            save.ShowDebug = viewModel.ShowDebug;
            Update(save);
        }

        /// <summary>
        /// Fills the view model from the stored options. The values without a change handler come
        /// first, so the saves that LoadLastConfig and ShowDebug trigger store complete values.
        /// </summary>
        public static void CopyToViewModel(ProgramPreferenceViewModel viewModel, ProgramOptionSave save)
        {
            if (save == null) return;

            viewModel.LastOpenProfinetFileLocation = save.LastOpenProfinetFileLocation;
            viewModel.LastUserConfigSaveLocation = save.LastUserConfigSaveLocation;
            viewModel.LastUserConfigOpenLocation = save.LastUserConfigOpenLocation;
            viewModel.DefaultConnection = save.DefaultConnection ?? new PnConnectionLayout();
            viewModel.LoadLastConfig = save.LoadLastConfig;
            viewModel.ShowDebug = save.ShowDebug;
        }
    }
}

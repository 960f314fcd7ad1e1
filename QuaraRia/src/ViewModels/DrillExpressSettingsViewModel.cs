using System.Linq;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 設定一式(アプリ設定、穴属性定義、並び替え定義)
    /// </summary>
    public class DrillExpressSettingsViewModel
    {
        public GCDrillExpressConfig GCDrillConfig { get; set; } = new GCDrillExpressConfig();
        public GCDrillGlobalValues GCDrillGVal { get; set; } = new GCDrillGlobalValues();
        public TopPageViewModel TopPageVM { get; } = new TopPageViewModel();
        public SettingPathSortViewModel PathSortVM { get; } = new SettingPathSortViewModel();
        public SettingHoleDefinitionViewModel HoleDefinitionVM { get; } = new SettingHoleDefinitionViewModel();
        public SettingHoleStandardViewModel HoleStandardVM { get; } = new SettingHoleStandardViewModel();
        public SettingMigrationViewModel SettingMigrationVM { get; } = new SettingMigrationViewModel();

        public DrillExpressSettingsViewModel()
        {
        }

        /// <summary>
        /// Deep copy: every page keeps an edit copy and a return copy of the settings.
        /// </summary>
        public DrillExpressSettingsViewModel(DrillExpressSettingsViewModel src)
        {
            GCDrillConfig = GCDrillExpressConfig.Copy(src.GCDrillConfig);
            GCDrillGVal = new GCDrillGlobalValues { SettingFilePath = src.GCDrillGVal.SettingFilePath, GCSettings = src.GCDrillGVal.GCSettings.Copy() };
            TopPageVM = new TopPageViewModel(src.TopPageVM);
            PathSortVM = new SettingPathSortViewModel(src.PathSortVM);
            HoleDefinitionVM = new SettingHoleDefinitionViewModel(src.HoleDefinitionVM);
            HoleStandardVM = new SettingHoleStandardViewModel(src.HoleStandardVM);
            SettingMigrationVM = new SettingMigrationViewModel(src.SettingMigrationVM);
        }

        /// <summary>
        /// A standard that no hole step refers to may change its type; a used one may not.
        /// </summary>
        public void SetStandardItemEditableStd()
        {
            var steps = HoleDefinitionVM.HoleDefinitionList.SelectMany(h => h.hole_step).ToList();
            foreach (StandardItem std in HoleStandardVM.HoleStandardItems)
            {
                std.IsEditableStd = !steps.Any(s => s.step_standard_id == std.std_id || (s.step_add_chamf && s.add_chamf_standard_id == std.std_id));
            }
        }

        /// <summary>
        /// Brings the steps' standard ids and names in line with the standards after they were
        /// edited: a step keeps the standard of its name (whose id may have been renumbered), or,
        /// when that name is gone, takes the name of the standard with its id and type.
        /// </summary>
        public void SetHoleDefinitionStdName()
        {
            foreach (DefineStep step in HoleDefinitionVM.HoleDefinitionList.SelectMany(h => h.hole_step).Concat(new[] { HoleDefinitionVM.DefStep }))
            {
                StandardItem std = FindStandard(step.step_standard, step.step_standard_id, step.step_standard_type);
                step.step_standard_id = std?.std_id ?? 0;
                step.step_standard = std?.std_name;
                StandardItem chamf = FindStandard(step.add_chamf_standard, step.add_chamf_standard_id, EnumStdType.CHAMFER.ToString());
                step.add_chamf_standard_id = chamf?.std_id ?? 0;
                step.add_chamf_standard = chamf?.std_name;
            }
        }

        private StandardItem FindStandard(string name, int id, string type)
        {
            var items = HoleStandardVM.HoleStandardItems.Where(s => s.std_type == type).ToList();
            return items.FirstOrDefault(s => name != null && s.std_name == name) ?? items.FirstOrDefault(s => s.std_id == id);
        }
    }
}

/*
 * Per-user settings backed by ApplicationSettingsBase, shared through Default. FirstTimeRunning is
 * stored under its property name and defaults to True.
 */
using System.Configuration;

namespace QuaraRia.Properties
{
    /// <summary>
    /// ユーザー設定
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// 初回起動かどうか
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool FirstTimeRunning
        {
            get => (bool)this[nameof(FirstTimeRunning)];
            set => this[nameof(FirstTimeRunning)] = value;
        }
    }
}

/*
 * Persists the unit and scanning type choices as integers in LocalStorage under fixed keys and
 * casts them back to their enums on read; each setter commits right after saving, so the value is
 * written out before the setter returns.
 */
namespace Core.Utility
{
    public static class AppSettingValues
    {
        #region StaticVariables

        private const string UnitKey = "Core.Utility.AppSettingValues.Unit";

        private const string LegacyScanningKey = "Core.Utility.AppSettingValues.LegacyScanning";

        #endregion

        public static UnitType GetUnit()
        {
            // The stored int is cast without a range check, so a value with no matching member
            // becomes an undefined UnitType.
            return (UnitType)LocalStorage.GetInt(UnitKey);
        }

        public static void SetUnit(UnitType unit)
        {
            LocalStorage.Save(UnitKey, (int)unit);
            LocalStorage.Commit();
        }

        public static ScanningType GetScanningType()
        {
            return (ScanningType)LocalStorage.GetInt(LegacyScanningKey);
        }

        public static void SetScanningType(ScanningType scanningType)
        {
            LocalStorage.Save(LegacyScanningKey, (int)scanningType);
            LocalStorage.Commit();
        }
    }
}

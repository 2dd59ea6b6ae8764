/*
 * Holds shared keys and defaults: top-level names that DeveloperPanelHandler uses as PlayerPrefs
 * keys, and in FirebaseKeys parameter names, value names, numeric defaults and the GROUP_CONFIG
 * table pairing a product value with a machine value and, in later rows, a factory value and
 * flags. Every member is a compile-time constant except GROUP_CONFIG, a static readonly array
 * built once by the type's static initialisation.
 */
namespace GarnoNo
{
    public static class Constants
    {
        public const string PURCHASE_REMOVE_ADS_KEY = "removeads";
        /// <summary>
        /// DeveloperPanelHandler writes the group index under this name; changing the string leaves
        /// values stored earlier under the old name unread.
        /// </summary>
        public const string AB_GROUP_KEY = "DevModeGroupKey";
        /// <summary>
        /// Written as 1 or 0 by DeveloperPanelHandler, after its DeleteAll has cleared the previous
        /// value.
        /// </summary>
        public const string DEV_MODE_NO_ADS_KEY = "DevModeNoAdsKey";

        /// <summary>
        /// Holds three kinds of constants: names ending in _KEY, value names such as product_1 or
        /// machine_1a that GROUP_CONFIG combines, and numeric defaults.
        /// </summary>
        public static class FirebaseKeys
        {
            //Parameters
            public const string GROUP_KEY = "group_id";
            public const string PRODUCT_KEY = "product_type";
            public const string MACHINE_UPGRADE_KEY = "machine_type";
            public const string LEVEL_KEY = "level_progression";
            public const string LINE_KEY = "product_line";

            public const string ADS_INTERVAL_KEY = "ads_interval";
            public const string BANNER_KEY = "show_banner";

            /// <summary>
            /// All eight product names appear in GROUP_CONFIG; PRODUCT_1 fills every row from 0 to
            /// 57.
            /// </summary>
            public const string PRODUCT_1 = "product_1";
            public const string PRODUCT_2 = "product_2";
            public const string PRODUCT_3 = "product_3";
            public const string PRODUCT_4 = "product_4";
            public const string PRODUCT_2b = "product_2b";
            public const string PRODUCT_4b = "product_4b";
            public const string PRODUCT_2bi = "product_2bi";
            public const string PRODUCT_2bb = "product_2bb";

            /// <summary>
            /// GROUP_CONFIG draws on 1a, 1b, 2a and 2b, and every row from 58 on uses MACHINE_1B.
            /// </summary>
            public const string MACHINE_1A = "machine_1a";
            public const string MACHINE_1B = "machine_1b";
            public const string MACHINE_2A = "machine_2a";
            public const string MACHINE_2B = "machine_2b";
            public const string MACHINE_3B = "machine_3b";

            /// <summary>
            /// In GROUP_CONFIG a FactoryKey first appears at row 60, and only FACTORY_5A rows set
            /// IsFactoriesUnlocked.
            /// </summary>
            public const string FACTORY_2A = "factory_2a";
            public const string FACTORY_2B = "factory_2b";
            public const string FACTORY_2BB = "factory_2bb";
            public const string FACTORY_4A = "factory_4a";
            public const string FACTORY_4B = "factory_4b";
            public const string FACTORY_5A = "factory_5a";

            public const string LINE_1 = "line_1";

            public const string OFFLINE_EARNINGS_MAX_SECONDS = "offline_earnings_max_seconds";

            public const string OFFLINE_EARNINGS_MULTIPLIER = "offline_earnings_multiplier";

            public const int ADS_DEFAULT = 100;
            public const int GROUP_DEFAULT = 67;
            public const int BANNER_DEFAULT = 0;
            /// <summary>
            /// A float literal widened to double: 1.0f converts exactly to 1.0, but a fractional
            /// one would carry float rounding, e.g. 1.1f becomes 1.100000023841858.
            /// </summary>
            public const double OFFLINE_EARNINGS_MULTIPLIER_DEFAULT = 1.000000000f;

            /// <summary>
            /// 3000, which as seconds is 50 minutes.
            /// </summary>
            public const int OFFLINE_EARNINGS_MAX_SECONDS_DEFAULT = 3000;

            /// <summary>
            /// 70 rows, indices 0 to 69. Rows 0–57 all use PRODUCT_1 with machines 1a, 1b, 2a or
            /// 2b; IsGather is set only on rows 39, 41, 43, 45, 47, 49, 50 and 51. Rows 58–69 all
            /// use MACHINE_1B with varied products, and IsFactoriesUnlocked is true exactly on the
            /// FACTORY_5A rows 63–68. Properties a row leaves out keep ConfigDetails' defaults. The
            /// field is readonly but its slots are not, so a write through it is seen by every
            /// reader; inserting or reordering rows changes which row an index selects.
            /// </summary>
            public static readonly ConfigDetails[] GROUP_CONFIG = new[]
            {
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },

                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },

                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1A },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B, IsGather = true },

                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B, IsGather = true },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_2B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_1, MachineKey = MACHINE_1B },

                new ConfigDetails() { ProductKey = PRODUCT_2, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_3, MachineKey = MACHINE_1B },
                new ConfigDetails() { ProductKey = PRODUCT_4, MachineKey = MACHINE_1B, FactoryKey = FACTORY_4A },
                new ConfigDetails() { ProductKey = PRODUCT_2, MachineKey = MACHINE_1B, FactoryKey = FACTORY_2B },
                new ConfigDetails() { ProductKey = PRODUCT_4, MachineKey = MACHINE_1B, FactoryKey = FACTORY_4B },
                new ConfigDetails() { ProductKey = PRODUCT_2, MachineKey = MACHINE_1B,  FactoryKey = FACTORY_5A, IsFactoriesUnlocked = true },
                new ConfigDetails() { ProductKey = PRODUCT_4, MachineKey = MACHINE_1B,  FactoryKey = FACTORY_5A, IsFactoriesUnlocked = true },
                new ConfigDetails() { ProductKey = PRODUCT_2b, MachineKey = MACHINE_1B,  FactoryKey = FACTORY_5A, IsFactoriesUnlocked = true },
                new ConfigDetails() { ProductKey = PRODUCT_4b, MachineKey = MACHINE_1B,  FactoryKey = FACTORY_5A, IsFactoriesUnlocked = true },
                new ConfigDetails() { ProductKey = PRODUCT_2bi, MachineKey = MACHINE_1B,  FactoryKey = FACTORY_5A, IsFactoriesUnlocked = true },
                new ConfigDetails() { ProductKey = PRODUCT_2bb, MachineKey = MACHINE_1B,  FactoryKey = FACTORY_5A, IsFactoriesUnlocked = true },
                new ConfigDetails() { ProductKey = PRODUCT_2bb, MachineKey = MACHINE_1B, FactoryKey = FACTORY_2BB },

            };
        }
    }
}

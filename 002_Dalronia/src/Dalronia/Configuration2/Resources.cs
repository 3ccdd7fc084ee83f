/*
 * Exposes bitmap entries from the assembly's embedded resources as static properties. One
 * ResourceManager, built on first use from a fixed base name and this class's assembly, serves
 * every lookup. Each property passes its own key and the shared Culture value to GetObject and
 * casts the result to Bitmap. Nothing is kept beyond the manager itself, so each read goes back to
 * the manager. Setting Culture changes the culture used by every later read; while it is null,
 * lookups follow the current thread's UI culture.
 */
using System.Reflection;

namespace Dalronia.Configuration2
{
    /// <summary>
    /// Base resource management class
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        /// <summary>
        /// Starts null, is filled by the first read of ResourceManager, and is then kept for the
        /// life of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until Culture is set; it is passed unchanged to every GetObject call below.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// All members are static, so the constructor has nothing to do.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }


        /// <summary>
        /// Every bitmap property goes through this getter, so the first property read also creates
        /// the manager.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Only a read that finds no manager builds one; later reads return the stored
                // instance.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The constructor does not check that resources with this base name exist. A
                    // wrong name only shows up at the first GetObject, as a
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dalronia.Xml2PDF.Workstation2009.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Shared by all properties. Assigning it switches every later lookup, and null means the
        /// current UI culture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Reads key adddocument_32. A key missing from Culture and its fallbacks yields null, and
        /// an entry that is not a Bitmap makes the cast throw InvalidCastException.
        /// </summary>
        internal static System.Drawing.Bitmap AddDocument32
        {
            get
            {
                object obj = ResourceManager.GetObject("adddocument_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Same lookup with the _48 key. The two suffixes are separate entries, so either can be
        /// absent on its own.
        /// </summary>
        internal static System.Drawing.Bitmap AddDocument48
        {
            get
            {
                object obj = ResourceManager.GetObject("adddocument_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key addfolder_32. GetObject runs on every read, since no field keeps the result.
        /// </summary>
        internal static System.Drawing.Bitmap AddFolder32
        {
            get
            {
                object obj = ResourceManager.GetObject("addfolder_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Partner of AddFolder32, differing only in the _48 suffix.
        /// </summary>
        internal static System.Drawing.Bitmap AddFolder48
        {
            get
            {
                object obj = ResourceManager.GetObject("addfolder_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// One of only two keys here without a numeric suffix; the other is arrow_up.
        /// </summary>
        internal static System.Drawing.Bitmap ArrowDown
        {
            get
            {
                object obj = ResourceManager.GetObject("arrow_down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Counterpart of ArrowDown, read under the same shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap ArrowUp
        {
            get
            {
                object obj = ResourceManager.GetObject("arrow_up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three browse keys, _16, _24 and _32; there is no _48 browse key in this class.
        /// </summary>
        internal static System.Drawing.Bitmap Browse16
        {
            get
            {
                object obj = ResourceManager.GetObject("browse_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Middle browse key. Changing Culture can select a different variant of this entry.
        /// </summary>
        internal static System.Drawing.Bitmap Browse24
        {
            get
            {
                object obj = ResourceManager.GetObject("browse_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Largest browse suffix; like the others, it returns null when the key is not found.
        /// </summary>
        internal static System.Drawing.Bitmap Browse32
        {
            get
            {
                object obj = ResourceManager.GetObject("browse_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three check keys (auto, off and on), each offered only with the _16 suffix.
        /// </summary>
        internal static System.Drawing.Bitmap CheckAuto16
        {
            get
            {
                object obj = ResourceManager.GetObject("check_auto_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key check_off_16, resolved the same way as CheckAuto16.
        /// </summary>
        internal static System.Drawing.Bitmap CheckOff16
        {
            get
            {
                object obj = ResourceManager.GetObject("check_off_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key check_on_16, which completes the auto, off and on set.
        /// </summary>
        internal static System.Drawing.Bitmap CheckOn16
        {
            get
            {
                object obj = ResourceManager.GetObject("check_on_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of the config keys, which come with _16, _24, _32 and _48 suffixes.
        /// </summary>
        internal static System.Drawing.Bitmap Config16
        {
            get
            {
                object obj = ResourceManager.GetObject("config_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key config_24, read from its own entry; nothing here derives it from config_16.
        /// </summary>
        internal static System.Drawing.Bitmap Config24
        {
            get
            {
                object obj = ResourceManager.GetObject("config_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key config_32, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Config32
        {
            get
            {
                object obj = ResourceManager.GetObject("config_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key config_48, the last of the four config suffixes.
        /// </summary>
        internal static System.Drawing.Bitmap Config48
        {
            get
            {
                object obj = ResourceManager.GetObject("config_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key cross_16; Cross16Second reads a different entry.
        /// </summary>
        internal static System.Drawing.Bitmap Cross16
        {
            get
            {
                object obj = ResourceManager.GetObject("cross_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Reads cross_16_2, which is separate from cross_16; the property name spells the trailing
        /// _2 as Second.
        /// </summary>
        internal static System.Drawing.Bitmap Cross16Second
        {
            get
            {
                object obj = ResourceManager.GetObject("cross_16_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key docstagebackground_20. The _20 suffix is shared with the other docstage key and the
        /// three format keys.
        /// </summary>
        internal static System.Drawing.Bitmap DocStageBackground20
        {
            get
            {
                object obj = ResourceManager.GetObject("docstagebackground_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key docstagegeneric_20, read the same way as DocStageBackground20.
        /// </summary>
        internal static System.Drawing.Bitmap DocStageGeneric20
        {
            get
            {
                object obj = ResourceManager.GetObject("docstagegeneric_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four down keys, _16 through _48.
        /// </summary>
        internal static System.Drawing.Bitmap Down16
        {
            get
            {
                object obj = ResourceManager.GetObject("down_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key down_24. It returns null if this suffix is missing, even when down_16 exists.
        /// </summary>
        internal static System.Drawing.Bitmap Down24
        {
            get
            {
                object obj = ResourceManager.GetObject("down_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key down_32, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Down32
        {
            get
            {
                object obj = ResourceManager.GetObject("down_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key down_48, the last of the down set.
        /// </summary>
        internal static System.Drawing.Bitmap Down48
        {
            get
            {
                object obj = ResourceManager.GetObject("down_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key dummy_16. No special case applies to it; it resolves like any other entry.
        /// </summary>
        internal static System.Drawing.Bitmap Dummy16
        {
            get
            {
                object obj = ResourceManager.GetObject("dummy_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key dummy_24, the middle of the three dummy keys.
        /// </summary>
        internal static System.Drawing.Bitmap Dummy24
        {
            get
            {
                object obj = ResourceManager.GetObject("dummy_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key dummy_32; there is no dummy_48 key here.
        /// </summary>
        internal static System.Drawing.Bitmap Dummy32
        {
            get
            {
                object obj = ResourceManager.GetObject("dummy_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three error keys, _16, _24 and _32.
        /// </summary>
        internal static System.Drawing.Bitmap Error16
        {
            get
            {
                object obj = ResourceManager.GetObject("error_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key error_24. An entry of another type here would make the cast throw.
        /// </summary>
        internal static System.Drawing.Bitmap Error24
        {
            get
            {
                object obj = ResourceManager.GetObject("error_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key error_32, the last of the error set.
        /// </summary>
        internal static System.Drawing.Bitmap Error32
        {
            get
            {
                object obj = ResourceManager.GetObject("error_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three exchange keys, _16 to _32.
        /// </summary>
        internal static System.Drawing.Bitmap Exchange16
        {
            get
            {
                object obj = ResourceManager.GetObject("exchange_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key exchange_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Exchange24
        {
            get
            {
                object obj = ResourceManager.GetObject("exchange_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key exchange_32, the last of the exchange set.
        /// </summary>
        internal static System.Drawing.Bitmap Exchange32
        {
            get
            {
                object obj = ResourceManager.GetObject("exchange_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of the three format keys (errors, success and warnings), all with the _20 suffix.
        /// </summary>
        internal static System.Drawing.Bitmap FormatErrors20
        {
            get
            {
                object obj = ResourceManager.GetObject("formaterrors_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key formatsuccess_20, read the same way as FormatErrors20.
        /// </summary>
        internal static System.Drawing.Bitmap FormatSuccess20
        {
            get
            {
                object obj = ResourceManager.GetObject("formatsuccess_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key formatwarnings_20, which completes the format set.
        /// </summary>
        internal static System.Drawing.Bitmap FormatWarnings20
        {
            get
            {
                object obj = ResourceManager.GetObject("formatwarnings_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three help keys, _16 to _32.
        /// </summary>
        internal static System.Drawing.Bitmap Help16
        {
            get
            {
                object obj = ResourceManager.GetObject("help_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key help_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Help24
        {
            get
            {
                object obj = ResourceManager.GetObject("help_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key help_32, the last of the help set.
        /// </summary>
        internal static System.Drawing.Bitmap Help32
        {
            get
            {
                object obj = ResourceManager.GetObject("help_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three info keys, _16 to _32.
        /// </summary>
        internal static System.Drawing.Bitmap Info16
        {
            get
            {
                object obj = ResourceManager.GetObject("info_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key info_24. A missing entry gives null rather than an exception.
        /// </summary>
        internal static System.Drawing.Bitmap Info24
        {
            get
            {
                object obj = ResourceManager.GetObject("info_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key info_32, the last of the info set.
        /// </summary>
        internal static System.Drawing.Bitmap Info32
        {
            get
            {
                object obj = ResourceManager.GetObject("info_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key lock_16, the only lock entry here.
        /// </summary>
        internal static System.Drawing.Bitmap Lock16
        {
            get
            {
                object obj = ResourceManager.GetObject("lock_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// The _19 suffix appears only on this key and on log_warning_19.
        /// </summary>
        internal static System.Drawing.Bitmap LogError19
        {
            get
            {
                object obj = ResourceManager.GetObject("log_error_19", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Partner of LogError19, with the same _19 suffix.
        /// </summary>
        internal static System.Drawing.Bitmap LogWarning19
        {
            get
            {
                object obj = ResourceManager.GetObject("log_warning_19", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key logs_16, a separate entry from the two log_ keys above.
        /// </summary>
        internal static System.Drawing.Bitmap Logs16
        {
            get
            {
                object obj = ResourceManager.GetObject("logs_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four minus keys, _16 through _48; by contrast, there is only a single plus key,
        /// plus_16.
        /// </summary>
        internal static System.Drawing.Bitmap Minus16
        {
            get
            {
                object obj = ResourceManager.GetObject("minus_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key minus_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Minus24
        {
            get
            {
                object obj = ResourceManager.GetObject("minus_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key minus_32; null when the entry is absent.
        /// </summary>
        internal static System.Drawing.Bitmap Minus32
        {
            get
            {
                object obj = ResourceManager.GetObject("minus_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key minus_48, the last of the minus set.
        /// </summary>
        internal static System.Drawing.Bitmap Minus48
        {
            get
            {
                object obj = ResourceManager.GetObject("minus_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key plus_16, with no other plus suffixes in this class.
        /// </summary>
        internal static System.Drawing.Bitmap Plus16
        {
            get
            {
                object obj = ResourceManager.GetObject("plus_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key preferences_16; settings_16 further down is a separate entry.
        /// </summary>
        internal static System.Drawing.Bitmap Preferences16
        {
            get
            {
                object obj = ResourceManager.GetObject("preferences_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key preview_icon_16. The preview keys skip the _24 suffix and go straight to _32.
        /// </summary>
        internal static System.Drawing.Bitmap PreviewIcon16
        {
            get
            {
                object obj = ResourceManager.GetObject("preview_icon_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key preview_icon_32, the second preview entry.
        /// </summary>
        internal static System.Drawing.Bitmap PreviewIcon32
        {
            get
            {
                object obj = ResourceManager.GetObject("preview_icon_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four recycle keys, _16 through _48.
        /// </summary>
        internal static System.Drawing.Bitmap Recycle16
        {
            get
            {
                object obj = ResourceManager.GetObject("recycle_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key recycle_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Recycle24
        {
            get
            {
                object obj = ResourceManager.GetObject("recycle_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key recycle_32; each read calls GetObject again.
        /// </summary>
        internal static System.Drawing.Bitmap Recycle32
        {
            get
            {
                object obj = ResourceManager.GetObject("recycle_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key recycle_48, the last of the recycle set.
        /// </summary>
        internal static System.Drawing.Bitmap Recycle48
        {
            get
            {
                object obj = ResourceManager.GetObject("recycle_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three refresh keys, _16 to _32.
        /// </summary>
        internal static System.Drawing.Bitmap Refresh16
        {
            get
            {
                object obj = ResourceManager.GetObject("refresh_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key refresh_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Refresh24
        {
            get
            {
                object obj = ResourceManager.GetObject("refresh_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key refresh_32, the last of the refresh set.
        /// </summary>
        internal static System.Drawing.Bitmap Refresh32
        {
            get
            {
                object obj = ResourceManager.GetObject("refresh_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key scanfolder_32. The scan folder keys start at _32, with no _16 or _24.
        /// </summary>
        internal static System.Drawing.Bitmap ScanFolder32
        {
            get
            {
                object obj = ResourceManager.GetObject("scanfolder_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key scanfolder_48, the other scan folder entry.
        /// </summary>
        internal static System.Drawing.Bitmap ScanFolder48
        {
            get
            {
                object obj = ResourceManager.GetObject("scanfolder_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four security keys, _16 through _48.
        /// </summary>
        internal static System.Drawing.Bitmap Security16
        {
            get
            {
                object obj = ResourceManager.GetObject("security_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key security_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Security24
        {
            get
            {
                object obj = ResourceManager.GetObject("security_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key security_32; null if the entry is absent for every culture in the fallback chain.
        /// </summary>
        internal static System.Drawing.Bitmap Security32
        {
            get
            {
                object obj = ResourceManager.GetObject("security_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key security_48, the last of the security set.
        /// </summary>
        internal static System.Drawing.Bitmap Security48
        {
            get
            {
                object obj = ResourceManager.GetObject("security_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key settings_16, the only settings entry, distinct from the config and preferences keys.
        /// </summary>
        internal static System.Drawing.Bitmap Settings16
        {
            get
            {
                object obj = ResourceManager.GetObject("settings_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four sheet-add keys, mirrored one for one by the four sheet-remove keys below.
        /// </summary>
        internal static System.Drawing.Bitmap SheetAdd16
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetadd_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sheetadd_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap SheetAdd24
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetadd_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sheetadd_32, read anew on every access.
        /// </summary>
        internal static System.Drawing.Bitmap SheetAdd32
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetadd_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sheetadd_48, the last of the sheet-add set.
        /// </summary>
        internal static System.Drawing.Bitmap SheetAdd48
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetadd_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four sheet-remove keys, matching the SheetAdd suffixes one for one.
        /// </summary>
        internal static System.Drawing.Bitmap SheetRemove16
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetremove_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sheetremove_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap SheetRemove24
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetremove_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sheetremove_32. An entry of the wrong type makes the cast throw.
        /// </summary>
        internal static System.Drawing.Bitmap SheetRemove32
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetremove_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sheetremove_48, the last of the sheet-remove set.
        /// </summary>
        internal static System.Drawing.Bitmap SheetRemove48
        {
            get
            {
                object obj = ResourceManager.GetObject("sheetremove_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sort_down_16_10 has two numeric parts, which the property name writes as 16x10.
        /// </summary>
        internal static System.Drawing.Bitmap SortDown16x10
        {
            get
            {
                object obj = ResourceManager.GetObject("sort_down_16_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sort_down_16_12, which differs from SortDown16x10 only in the second numeric part.
        /// </summary>
        internal static System.Drawing.Bitmap SortDown16x12
        {
            get
            {
                object obj = ResourceManager.GetObject("sort_down_16_12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sort_up_16_10, the up counterpart of SortDown16x10.
        /// </summary>
        internal static System.Drawing.Bitmap SortUp16x10
        {
            get
            {
                object obj = ResourceManager.GetObject("sort_up_16_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sort_up_16_12, the up counterpart of SortDown16x12.
        /// </summary>
        internal static System.Drawing.Bitmap SortUp16x12
        {
            get
            {
                object obj = ResourceManager.GetObject("sort_up_16_12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three stop keys, _16 to _32.
        /// </summary>
        internal static System.Drawing.Bitmap Stop16
        {
            get
            {
                object obj = ResourceManager.GetObject("stop_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key stop_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Stop24
        {
            get
            {
                object obj = ResourceManager.GetObject("stop_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key stop_32, the last of the stop set.
        /// </summary>
        internal static System.Drawing.Bitmap Stop32
        {
            get
            {
                object obj = ResourceManager.GetObject("stop_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three sync keys, _16 to _32.
        /// </summary>
        internal static System.Drawing.Bitmap Sync16
        {
            get
            {
                object obj = ResourceManager.GetObject("sync_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sync_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Sync24
        {
            get
            {
                object obj = ResourceManager.GetObject("sync_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key sync_32, the last of the sync set.
        /// </summary>
        internal static System.Drawing.Bitmap Sync32
        {
            get
            {
                object obj = ResourceManager.GetObject("sync_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of four up keys, matching Down16 through Down48 suffix for suffix.
        /// </summary>
        internal static System.Drawing.Bitmap Up16
        {
            get
            {
                object obj = ResourceManager.GetObject("up_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key up_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Up24
        {
            get
            {
                object obj = ResourceManager.GetObject("up_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key up_32; null when the entry is missing.
        /// </summary>
        internal static System.Drawing.Bitmap Up32
        {
            get
            {
                object obj = ResourceManager.GetObject("up_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key up_48, the last of the up set.
        /// </summary>
        internal static System.Drawing.Bitmap Up48
        {
            get
            {
                object obj = ResourceManager.GetObject("up_48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// First of three warning keys, _16 to _32; log_warning_19 is a separate entry.
        /// </summary>
        internal static System.Drawing.Bitmap Warning16
        {
            get
            {
                object obj = ResourceManager.GetObject("warning_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key warning_24, looked up under the shared Culture.
        /// </summary>
        internal static System.Drawing.Bitmap Warning24
        {
            get
            {
                object obj = ResourceManager.GetObject("warning_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Key warning_32, read by the last property in the class.
        /// </summary>
        internal static System.Drawing.Bitmap Warning32
        {
            get
            {
                object obj = ResourceManager.GetObject("warning_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

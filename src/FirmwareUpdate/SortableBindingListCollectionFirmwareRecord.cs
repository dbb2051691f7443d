/*
 * A sortable binding list of firmware record view models that links two grid column names to other
 * properties of the record. Its constructor builds each replacement property with
 * TypeDescriptor.CreateProperty on ViewModelFirmwareRecord and registers it under the column name
 * through the inherited AddTranslatableEntry.
 */
using FirmwareUpdate.ViewModels;
using FirmwareUpdateUtilities;
using System.ComponentModel;

namespace FirmwareUpdate
{
    public class SortableBindingListCollectionFirmwareRecord : SortableBindingListCollection<ViewModelFirmwareRecord>
    {
        public SortableBindingListCollectionFirmwareRecord()
        {
            // Registers DecodedStatsScanner, of type EvrariaLaserLANConnectionStatus, as the entry
            // for the DecodedStatsImage column, and ProgressColumnSortOrder for
            // ProgressInformation.
            PropertyDescriptor p = TypeDescriptor.CreateProperty(typeof(ViewModelFirmwareRecord), "DecodedStatsScanner", typeof(ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus));
            AddTranslatableEntry("DecodedStatsImage", p);

            // The descriptor reads the named property by reflection, so ViewModelFirmwareRecord
            // must have a property with this name and type.
            p = TypeDescriptor.CreateProperty(typeof(ViewModelFirmwareRecord), "ProgressColumnSortOrder", typeof(ViewModelFirmwareRecord.SortOrderProgressCell));
            AddTranslatableEntry("ProgressInformation", p);
        }


    }
}

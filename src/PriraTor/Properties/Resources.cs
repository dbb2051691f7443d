using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PriraTor.Properties
{
    /// <summary>
    /// The strings of Resources.resx by name (the attributes read the others through
    /// ResourceManager). The images are blank placeholders.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("PriraTor.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string AODatabase_dateTime_y_f => ResourceManager.GetString(nameof(AODatabase_dateTime_y_f), Culture);
        internal static string AODatabase_dbExportTitle => ResourceManager.GetString(nameof(AODatabase_dbExportTitle), Culture);
        internal static string AODatabase_exportFailedFor => ResourceManager.GetString(nameof(AODatabase_exportFailedFor), Culture);
        internal static string AODatabase_exportFileNameSensor => ResourceManager.GetString(nameof(AODatabase_exportFileNameSensor), Culture);
        internal static string AODatabase_image => ResourceManager.GetString(nameof(AODatabase_image), Culture);
        internal static string AODatabase_invalidDatabasePath => ResourceManager.GetString(nameof(AODatabase_invalidDatabasePath), Culture);
        internal static string AODatabase_invalidImageExtension => ResourceManager.GetString(nameof(AODatabase_invalidImageExtension), Culture);
        internal static string AODatabase_invalidName => ResourceManager.GetString(nameof(AODatabase_invalidName), Culture);
        internal static string AOImageDatabase_DatabaseOverrideFailed => ResourceManager.GetString(nameof(AOImageDatabase_DatabaseOverrideFailed), Culture);
        internal static string AOImageDatabase_InvalidPlaybackInterval => ResourceManager.GetString(nameof(AOImageDatabase_InvalidPlaybackInterval), Culture);
        internal static string AOImageDatabase_InvalidPlaybackInterval_nan => ResourceManager.GetString(nameof(AOImageDatabase_InvalidPlaybackInterval_nan), Culture);
        internal static string CameraCancelled => ResourceManager.GetString(nameof(CameraCancelled), Culture);
        internal static string CameraImageIncomplete => ResourceManager.GetString(nameof(CameraImageIncomplete), Culture);
        internal static string CameraIsNotInitialized => ResourceManager.GetString(nameof(CameraIsNotInitialized), Culture);
        internal static string CameraTimeout => ResourceManager.GetString(nameof(CameraTimeout), Culture);
        internal static string ClearPastResults => ResourceManager.GetString(nameof(ClearPastResults), Culture);
        internal static string CognexNotInstalledCouldNotCreateDetector => ResourceManager.GetString(nameof(CognexNotInstalledCouldNotCreateDetector), Culture);
        internal static string ComponentErrorMessageCaption => ResourceManager.GetString(nameof(ComponentErrorMessageCaption), Culture);
        internal static string ComponentFactoryTypeNotSupported => ResourceManager.GetString(nameof(ComponentFactoryTypeNotSupported), Culture);
        internal static string ComponentNameDisplayName => ResourceManager.GetString(nameof(ComponentNameDisplayName), Culture);
        internal static string ComponentOperatorCategoryDisplayName => ResourceManager.GetString(nameof(ComponentOperatorCategoryDisplayName), Culture);
        internal static string ComponentToolDisplayName => ResourceManager.GetString(nameof(ComponentToolDisplayName), Culture);
        internal static string DefaultFavoriteMetric1 => ResourceManager.GetString(nameof(DefaultFavoriteMetric1), Culture);
        internal static string DefaultFavoriteMetric2 => ResourceManager.GetString(nameof(DefaultFavoriteMetric2), Culture);
        internal static string DeleteComponentMessage => ResourceManager.GetString(nameof(DeleteComponentMessage), Culture);
        internal static string DirectoryDoesNotExist => ResourceManager.GetString(nameof(DirectoryDoesNotExist), Culture);
        internal static string DiskSpaceFullMessage => ResourceManager.GetString(nameof(DiskSpaceFullMessage), Culture);
        internal static string DiskSpaceWarningMessage => ResourceManager.GetString(nameof(DiskSpaceWarningMessage), Culture);
        internal static string Error => ResourceManager.GetString(nameof(Error), Culture);
        internal static string FailedToLoadDatabase => ResourceManager.GetString(nameof(FailedToLoadDatabase), Culture);
        internal static string ImageFiles => ResourceManager.GetString(nameof(ImageFiles), Culture);
        internal static string Input => ResourceManager.GetString(nameof(Input), Culture);
        internal static string Input1 => ResourceManager.GetString(nameof(Input1), Culture);
        internal static string Input2 => ResourceManager.GetString(nameof(Input2), Culture);
        internal static string InputIsNull => ResourceManager.GetString(nameof(InputIsNull), Culture);
        internal static string MissingMasterImage => ResourceManager.GetString(nameof(MissingMasterImage), Culture);
        internal static string MissingMasterImageTitle => ResourceManager.GetString(nameof(MissingMasterImageTitle), Culture);
        internal static string NoImageDatabaseLoaded => ResourceManager.GetString(nameof(NoImageDatabaseLoaded), Culture);
        internal static string SaveMasterImages => ResourceManager.GetString(nameof(SaveMasterImages), Culture);
        internal static string SelectAnImageFile => ResourceManager.GetString(nameof(SelectAnImageFile), Culture);
        internal static string TransformStateIsInvalid => ResourceManager.GetString(nameof(TransformStateIsInvalid), Culture);
        internal static string CognexNotLicensed => ResourceManager.GetString(nameof(CognexNotLicensed), Culture);
        internal static string DetectorCorrelationNoPattern => ResourceManager.GetString(nameof(DetectorCorrelationNoPattern), Culture);
        internal static string OperatorImageSizesDiffer => ResourceManager.GetString(nameof(OperatorImageSizesDiffer), Culture);

        internal static Bitmap ZalmetoLogo => Placeholder(new Size(200, 60));
        internal static Bitmap arrow_left => Placeholder(new Size(16, 16));
        internal static Bitmap arrow_right => Placeholder(new Size(16, 16));
        internal static Bitmap chevrons_down => Placeholder(new Size(16, 16));
        internal static Bitmap chevrons_up => Placeholder(new Size(16, 16));
        internal static Bitmap circle_grey => Placeholder(new Size(16, 16));
        internal static Bitmap circle_icon => Placeholder(new Size(16, 16));
        internal static Bitmap circle_red => Placeholder(new Size(16, 16));

        private static Bitmap Placeholder(Size size) => new Bitmap(size.Width, size.Height);
    }
}

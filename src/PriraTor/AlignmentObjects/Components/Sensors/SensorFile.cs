using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.UITypeEditors;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Sensors;

/// <summary>
/// A sensor to take a snapshot of image in given file as image data
/// </summary>
[Serializable]
public class SensorFile : SensorComponent
{
	/// <summary>
	/// Path of the image file to load; compared to the cached path without regard to case, so a
	/// change of letter case alone still reuses the cached image.
	/// </summary>
	private string _fileName;

	/// <summary>
	/// The cache fields are not serialized, so a deserialized sensor always reloads the file on its
	/// first run.
	/// </summary>
	[NonSerialized]
	[XmlIgnore]
	private BitmapInfo _cachedImage;

	[NonSerialized]
	[XmlIgnore]
	private string _cachedFilePath;

	[NonSerialized]
	[XmlIgnore]
	private DateTime _cachedFileLastWriteUtc;

	/// <summary>
	/// Gets or sets the path to the bitmap file to use as an image. If the bitmap file is updated, but has the same
	/// path as a previously read file, be sure to call ResetSensorCommandsQueued
	/// </summary>
	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "SensorFileFileName")]
	[DescriptionLocalizedML(typeof(Resources), "SensorFileFileNameDescription")]
	[Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
	public string FileName
	{
		get
		{
			return _fileName;
		}
		set
		{
			if (_fileName != value)
			{
				_fileName = value;
				// Any change of path drops the cached image, so the next run reads the new file
				// even if its write time equals the old one.
				InvalidateCache();
			}
		}
	}

	/// <summary>
	/// Default Constructor
	/// </summary>
	public SensorFile()
	{
	}

	/// <summary>
	/// Constructor setting the name property
	/// </summary>
	/// <param name="name"></param>
	public SensorFile(string name)
		: base(name)
	{
	}

	/// <summary>
	/// Constructor, setting the name and guid
	/// </summary>
	/// <param name="name"></param>
	/// <param name="guid"></param>
	public SensorFile(string name, Guid guid)
		: base(name, guid)
	{
		base.SensorCategory = SensorCategories.Image;
	}

	/// <inheritdoc />
	protected override void PrimaryExecutionVarientSpecific(System.Collections.Generic.IReadOnlyList<AlignmentComponentResultsBase> inputResults, System.Threading.CancellationToken cancellationToken)
	{
		base.PrimaryExecutionVarientSpecific(inputResults, cancellationToken);

		// If we are using previous results, then we are done...
		if (DatabaseOverrideEnabled)
		{
			// The base call has already produced results from the override bitmap or an error, so
			// nothing must overwrite them here.
			return;
		}

		var ecr = VISION_ECR.VISION_OK;
		BitmapInfo bitmapInfo;

		// Use cached image if file path and LastWriteTimeUtc are unchanged.
		if (_cachedImage != null &&
			string.Equals(_cachedFilePath, FileName, StringComparison.OrdinalIgnoreCase) &&
			File.GetLastWriteTimeUtc(FileName) == _cachedFileLastWriteUtc)
		{
			// The cached image is only reused when the path matches and the file's last write time
			// is unchanged, so an edited file is reloaded without resetting the sensor.
			bitmapInfo = _cachedImage;
		}
		else if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
		{
			// A missing file or an empty path still yields an image sized to the camera, all zero
			// bytes, so later steps get a usable image together with the loading error code.
			ecr = VISION_ECR.VISION_ERROR_LOADING_IMAGE;
			var width = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Pixels.Width;
			var height = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Pixels.Height;
			// For example, a 2448 x 2048 camera gives a zeroed buffer of 5,013,504 bytes.
			bitmapInfo = new BitmapInfo(new byte[width * height], width, height, BindableTransform.IDENTITY_TRANSFORM);
		}
		else
		{
			// Read file into memory and convert format without holding file handle.
			bitmapInfo = GetOrLoadImage(FileName);
			// The camera transform is reset on every load, so the cached image always carries a
			// transform built from its own size.
			bitmapInfo.SetCameraTransform(bitmapInfo.Width, bitmapInfo.Height, new HelperClasses.Point.Point3d(0f, 0f, 0f));
		}

		// Set transform for this image...
		var results = new ProcessingComponentResults2DParameters(this,
			inputResults.ToList(),
			new Pose(0, 0, 0, 0, 0, 0),
			bitmapInfo,
			ecr,
			null);

		ComponentResults = new ProcessingComponentResults2D(results);
	}

	private BitmapInfo GetOrLoadImage(string filePath)
	{
		// The write time is read after the load, so a file written during the read can be taken as
		// current on the next run.
		_cachedImage = LoadImageToGrayscaleBitmapInfo(filePath);
		_cachedFilePath = filePath;
		_cachedFileLastWriteUtc = File.GetLastWriteTimeUtc(filePath);

		return _cachedImage;
	}

	private void InvalidateCache()
	{
		_cachedImage = null;
		_cachedFilePath = null;
		_cachedFileLastWriteUtc = DateTime.MinValue;
	}

	private static BitmapInfo LoadImageToGrayscaleBitmapInfo(string filePath)
	{
		// Reading all bytes first means the file is not locked while the bitmap exists, and the
		// file can be replaced between runs.
		using var stream = new MemoryStream(File.ReadAllBytes(filePath));
		using var bitmap = new Bitmap(stream);
		var width = bitmap.Width;
		var height = bitmap.Height;
		var grayscaleBytes = ConvertBitmapToGrayscaleBytes(bitmap);

		// The returned image has no row padding and is one byte per pixel, whatever the file's
		// format.
		return new BitmapInfo(grayscaleBytes, width, height, BindableTransform.IDENTITY_TRANSFORM, true, null);
	}

	/// <summary>
	/// Converts a <see cref="System.Drawing.Bitmap"/> to a single-channel (Mono8) byte array.
	/// Supports Format8bppIndexed, Format24bppRgb, Format32bppRgb, and Format32bppArgb inputs.
	/// For multi-byte formats one byte per pixel is taken.
	/// </summary>
	private static byte[] ConvertBitmapToGrayscaleBytes(Bitmap bitmap)
	{
		var width = bitmap.Width;
		var height = bitmap.Height;
		var pixelFormat = bitmap.PixelFormat;

		int bytesPerPixel;
		switch (pixelFormat)
		{
			case PixelFormat.Format8bppIndexed:
				bytesPerPixel = 1;
				break;
			case PixelFormat.Format24bppRgb:
				bytesPerPixel = 3;
				break;
			case PixelFormat.Format32bppRgb:
			case PixelFormat.Format32bppArgb:
				bytesPerPixel = 4;
				break;
			default:
				// Formats such as 16 bpp or 1 bpp are rejected here rather than misread; the
				// exception is not caught in this class.
				throw new InvalidOperationException($"ConvertBitmapToGrayscaleBytes does not support {pixelFormat} format bitmaps.");
		}

		var bitmapData = bitmap.LockBits(
			new Rectangle(0, 0, width, height),
			ImageLockMode.ReadOnly,
			pixelFormat);

		try
		{
			var stride = Math.Abs(bitmapData.Stride);
			// A negative stride means the rows after Scan0, the top row, lie at lower addresses; the
			// copy then starts at the bottom row, so the whole block is read in one pass.
			var isTopDown = bitmapData.Stride > 0;

			// Copy the entire image buffer to managed memory.
			var rawBytes = new byte[stride * height];
			Marshal.Copy(
				isTopDown ? bitmapData.Scan0 : bitmapData.Scan0 + (height - 1) * bitmapData.Stride,
				rawBytes, 0, rawBytes.Length);

			// Build a grayscale output buffer with rows in top-down order and no row padding.
			var output = new byte[width * height];

			if (bytesPerPixel == 1)
			{
				for (var y = 0; y < height; y++)
				{
					// With Format8bppIndexed in .NET Framework, the converter can return a top-down bitmap,
					// so the first buffer row may already be the first image row.
					var sourceY = isTopDown ? y : (height - 1 - y);
					// Source row offset accounting for stride (which may include padding).
					var sourceOffset = sourceY * stride;
					var destinationOffset = y * width;

					// Only width bytes are copied per row, which drops the stride padding; for
					// example, a width of 10 with a stride of 12 drops 2 bytes per row.
					Buffer.BlockCopy(rawBytes, sourceOffset, output, destinationOffset, width);
				}
			}
			else
			{
				// Byte offset within each pixel: 0 for RGB (24bpp = BGR), 1 for ARGB (32bpp = BGRA).
				var channelOffset = pixelFormat == PixelFormat.Format32bppArgb ? 1 : 0;

				for (var y = 0; y < height; y++)
				{
					// With Format24bppRgb/Format32bppRgb in .NET Framework, callers may pass a top-down `Bitmap`
					// where the first buffer row is already the first image row.
					var sourceY = isTopDown ? y : (height - 1 - y);
					// Source row offset accounting for stride (which may include padding).
					var sourceOffset = sourceY * stride;
					var destinationOffset = y * width;

					for (var x = 0; x < width; x++)
					{
						// For example, at x = 5 in 24 bpp the byte at row offset 15 is taken; in
						// ARGB it is the byte at 21.
						var sourceIndex = sourceOffset + x * bytesPerPixel + channelOffset;

						output[destinationOffset + x] = rawBytes[sourceIndex];
					}
				}
			}

			return output;
		}
		finally
		{
			// Unlocking in finally keeps the bitmap usable and disposable even when the copy
			// throws.
			bitmap.UnlockBits(bitmapData);
		}
	}

	/// <inheritdoc />
	protected override void SetToolEnum()
	{
		Tool = AlignmentComponentTools.SensorFile;
	}

	/// <inheritdoc />
	internal override bool PrepareColdStart()
	{
		// This always returns false, even when the temp file was written and FileName was set.
		var retVal = false;
		try
		{
			// Setting FileName through the property also clears the cache, so the logo file is
			// loaded on the next run.
			FileName = ImageHelper.SaveBitmapToTempFile(Resources.ZalmetoLogo);
		}
		catch
		{
		}

		return retVal;
	}
}

/*
 * Represents a drive or root folder with its total and used bytes and its latest scan result, and
 * raises property-change notifications so bound views refresh. Setting either size also raises
 * UsedPercent, because that value is computed from both. Delete asks the scan result to remove its
 * items permanently and takes the freed bytes off UsedSpace. Two drives are equal when their Path
 * strings match.
 */
using DiskAnalyzer.Extensions;
using System;
using System.ComponentModel;
using System.IO;

namespace DiskAnalyzer.Models
{
    public class Drive : INotifyPropertyChanged, IEquatable<Drive>
	{
		private long _totalSize;
		private long _usedSpace;
		private ScanResult _scanResult;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Path { get; }

		public string Name { get; }

		public long TotalSize
		{
			get => _totalSize;
			private protected set
			{
				_totalSize = value;
				OnPropertyChanged(nameof(TotalSize));
				OnPropertyChanged(nameof(UsedPercent));
			}
		}

		public long UsedSpace
		{
			get => _usedSpace;
			private protected set
			{
				_usedSpace = value;
				OnPropertyChanged(nameof(UsedSpace));
				OnPropertyChanged(nameof(UsedPercent));
			}
		}

		/// <summary>
		/// Worked example: 25 used of 100 total gives 25.0, a percentage rather than a fraction.
		/// </summary>
		public double UsedPercent => UsedSpace / (double)TotalSize * 100;

		public virtual ScanResult ScanResult
		{
			get => _scanResult;
			set
			{
				_scanResult = value;
				OnPropertyChanged(nameof(ScanResult));
			}
		}

		protected Drive()
		{
			Name = string.Empty;
			Path = string.Empty;
		}

		/// <summary>
		/// A trailing separator is stripped first so GetFileName returns the folder name, e.g.
		/// "C:\foo\" gives Name "foo" and Path "C:\foo\".
		/// </summary>
		protected Drive(string path)
		{
			if(path.EndsInDirectorySeparator())
				path = System.IO.Path.GetDirectoryName(path);

			Name = System.IO.Path.GetFileName(path);
			Path = path + "\\";
		}

		public Drive(DriveInfo info)
		{
			Path = info.Name;

			// Drops the final separator from the root name, so "C:\" becomes "C:"; an unlabelled
			// drive is then shown as "Local Disk (C:)".
			var name = info.Name.Substring(0, info.Name.Length - 1);
			var label = string.IsNullOrWhiteSpace(info.VolumeLabel) ? "Local Disk" : info.VolumeLabel;
			Name = $"{label} ({name})";

			TotalSize = info.TotalSize;

			UsedSpace = info.TotalSize - info.TotalFreeSpace;
		}

		public virtual void Delete()
		{
			// Without a scan result nothing is subtracted.
			UsedSpace -= _scanResult?.PermanentlyDelete() ?? 0;
		}

		protected void OnPropertyChanged(string propertyName)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public override bool Equals(object obj)
			=> Equals(obj as Drive);

		public bool Equals(Drive obj)
		{
			if(obj == null)
				return false;
			if(ReferenceEquals(obj, this))
				return true;

			// Only Path is compared, which keeps this consistent with GetHashCode below.
			return Path == obj.Path;
		}

		public static bool operator ==(Drive model, Drive other)
		{
			if(model is null)
				return other is null;

			return model.Equals(other);
		}

		public static bool operator !=(Drive model, Drive other) => !(model == other);

		public override int GetHashCode() => Path.GetHashCode();
	}
}

/*
 * Wraps one scanned File for display in a tree of DirectoryViewModel parents, exposing its size,
 * its share of the parent and a chart angle. ParentCount records depth, and the ordering operators
 * compare depth only; IsDescendant relies on this to walk up the Parent chain. Setting IsDeleted
 * marks the File and ScanResult as deleted or restores both, then notifies bindings.
 * PermanentlyDelete removes the file from disk and records the outcome on the File as a
 * FileAttributes error code. Two view models are equal when they wrap the same File instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Windows.Media;
using DiskAnalyzer.Extensions;

namespace DiskAnalyzer.Models
{
	public class FileViewModel : INotifyPropertyChanged, IComparable<FileViewModel>
	{
		public readonly File File;
		public readonly ScanResult ScanResult;

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual DirectoryViewModel Parent { get; }
		public int ParentCount { get; }
		/// <summary>
		/// With no parent, the comparison to 0 is false and the division yields null, so the result
		/// falls back to 1. A parent total of zero gives 0. Example: Size 25 under a parent of 100
		/// gives 0.25.
		/// </summary>
		public double Percent => Parent?.TotalSize == 0 ? 0 : (double)Size / Parent?.TotalSize ?? 1;
		public int? Error => File.Error;
		public string Name => File.Name;
		public string FileDeletionErrorMessage => File.Attributes.GetFileDeletionErrorMessage();
		/// <summary>
		/// Negative stored sizes are clamped to zero.
		/// </summary>
		public long OriginalSize => Math.Max(File.Size, 0);
		public virtual long Size => ScanResult.GetSize(File);

		public void SizeChanged() => OnPropertyChanged(nameof(Size));

		public virtual Brush Color => Constants.Colors.Gray;

		public bool IsHidden => File.Attributes.HasFlag(FileAttributes.Hidden);
		public bool IsDeleted
		{
			get => File.IsDeleted;
			// Size is raised as well, because the ScanResult value it reads changes when an item
			// is deleted or restored.
			set
			{
				if(value)
				{
					File.Delete();
					ScanResult.Delete(this);
				}
				else
				{
					File.Restore();
					ScanResult.Restore(this);
				}

				OnPropertyChanged(nameof(Size));
				OnPropertyChanged(nameof(IsDeleted));
			}
		}

		public FileViewModel(DirectoryViewModel parent, File file, ScanResult result)
		{
			File = file;
			ScanResult = result;
			Parent = parent;
			// Depth in the tree: a root is 0 and its direct children are 1.
			ParentCount = parent == null ? 0 : parent.ParentCount + 1;
		}

		public IEnumerable<DirectoryViewModel> GetParents()
		{
			var parent = Parent;
			while(parent != null)
			{
				yield return parent;
				parent = parent.Parent;
			}
		}

		/// <summary>
		/// Example: Percent 0.25 inside a parent that covers 0.5 gives 0.125 of
		/// Constants.MaxDegrees.
		/// </summary>
		public double GetAngle(double parentPercent = 1) => Percent * parentPercent * Constants.MaxDegrees;

		/// <summary>
		/// Returns null for a root or when the parent has no path.
		/// </summary>
		public virtual string GetPath() => Parent?.GetPath() is string path ? System.IO.Path.Combine(path, File.Name) : null;

		public bool IsDescendant(FileViewModel file)
		{
			// Only shallower items can be ancestors; otherwise the check recurses up the chain and
			// compares by wrapped File.
			if(file < this)
			{
				if(Parent == file)
					return true;

				return Parent?.IsDescendant(file) ?? false;
			}

			return false;
		}

		/// <summary>
		/// This is a substring test on the parent's path, not a prefix test.
		/// </summary>
		public bool IsDescendant(string path) => Parent?.GetPath()?.Contains(path) == true;

		public bool PermanentlyDelete()
		{
			var errorCode = FileAttributes.None;
			try
			{
				PermanentlyDelete(GetPath());
			}
			catch(UnauthorizedAccessException) { errorCode = FileAttributes.UnauthorizedAccessException; }
			catch(PathTooLongException) { errorCode = FileAttributes.PathTooLongException; }
			catch(DirectoryNotFoundException) { errorCode = FileAttributes.DirectoryNotFoundException; }
			catch(IOException) { errorCode = FileAttributes.IOException; }
			catch(NotSupportedException) { errorCode = FileAttributes.NotSupportedException; }
			catch(SecurityException) { errorCode = FileAttributes.SecurityException; }
			catch { errorCode = FileAttributes.UnknownError; }

			// Called on success too, with FileAttributes.None.
			File.PermanentlyDelete(errorCode);

			return errorCode == FileAttributes.None;
		}

		/// <summary>
		/// Virtual so a derived type can supply its own removal for a path.
		/// </summary>
		protected virtual void PermanentlyDelete(string path) => System.IO.File.Delete(path);

		private void OnPropertyChanged(string propertyName)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public int CompareTo(FileViewModel other)
		{
			if(ReferenceEquals(this, other))
				return 0;

			if(other == null)
				return 1;

			// Items at the same depth compare as equal, even when they are different items.
			return ParentCount.CompareTo(other.ParentCount);
		}

		public static bool operator <=(FileViewModel model, FileViewModel other)
		{
			// A null operand makes every comparison false.
			if(model == null || other == null)
				return false;

			return model.CompareTo(other) <= 0;
		}

		public static bool operator >=(FileViewModel model, FileViewModel other) => other <= model;

		public static bool operator <(FileViewModel model, FileViewModel other)
		{
			if(model == null || other == null)
				return false;

			return model.CompareTo(other) < 0;
		}

		public static bool operator >(FileViewModel model, FileViewModel other) => other < model;


		public override bool Equals(object obj)
		{
			return obj is FileViewModel file &&
				   ReferenceEquals(File, file.File);
		}

		public static bool operator ==(FileViewModel model, FileViewModel other)
		{
			if(model is null)
				return other is null;

			return model.Equals(other);
		}

		public static bool operator !=(FileViewModel model, FileViewModel other) => !(model == other);

		public override int GetHashCode() => File.GetHashCode();
	}
}

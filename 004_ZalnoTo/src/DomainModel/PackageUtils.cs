/*
 * Describes a package bundle read from "packages.info" text and the packages it lists.
 * PackageBundle hands the text to PackageBundleFormat to fill its properties, then rejects any
 * Format outside the supported range. Each PackageInfo points back to its owning bundle.
 */
using ZalnoTo.Formats;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ZalnoTo.DomainModel
{
	public class PackageBundle
	{
		public String Name { get; set; }
		public String Target { get; set; }
		public String Version { get; set; }
		public int Format { get; set; }

		public Stream PackagesGz { get; set; }

		private List<PackageInfo> packages = new List<PackageInfo>();
		public List<PackageInfo> Packages
		{
			get { return packages; }
			// The assigned sequence is copied into a new list, and every item's Bundle is set to
			// this bundle so the back-references stay consistent.
			set { packages = value.ToList(); foreach(var p in packages) { p.Bundle = this; } }
		}

		public PackageBundle()
		{ }

		public PackageBundle(String info)
		{
			Parse(info);
		}

		public PackageBundle(IBuCoController controller)
		{
			// Downloads "packages.info" from the controller. A null stream throws rather than
			// producing an empty bundle.
			Stream s = controller.PackageDownload("packages.info");
			
			if(s != null)
			{
				StreamReader sr = new StreamReader(s);
				Parse(sr.ReadToEnd());
			}
			else
			{
				throw new Exception("Could not download package info from the BuCo");
			}
		}

		private void Parse(String data)
		{
			PackageBundleFormat format = new PackageBundleFormat();
			format.Parse(data, this);

			// Format is filled in by PackageBundleFormat.Parse, so this check runs after all
			// fields are set, and an unsupported format throws.
			if(!FormatSupported(this.Format))
			{
				throw new Exception("Package format not supported, get new version of client");
			}
		}

		public static bool FormatSupported(int format)
		{
			// Both bounds are inclusive.
			if (format < PackageBundleFormat.OldestSupportedFormat || format > PackageBundleFormat.NewestSupportedFormat)
				return false;

			return true;
		}

	}

	public class PackageInfo
	{
		public PackageBundle Bundle { get; set; }

		public String Name { get; set; }
		public String Version { get; set; }
		public String Filename { get; set; }
		public PackageInfoAction Action { get; set; }

		public Stream PackageStream { get; set; }

		public PackageInfo()
		{ }

		public PackageInfo(PackageBundle bundle)
		{
			Bundle = bundle;
		}

		override public String ToString()
		{
			// Produces text like "Name Version (Action)".
			return $"{Name} {Version} ({Action.ToString()})";
		}

	}

}

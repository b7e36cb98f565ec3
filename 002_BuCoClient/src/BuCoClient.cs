using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BuCoClient {

  /// <summary>
  /// Represents an Animeo IP firmware file.
  /// </summary>
  public class Firmware {

    public FirmwareVersion Version {
      get;
      private set;
    }

    public List<FirmwareImage> Images {
      get;
      private set;
    }

    private string Filename;

    /// <summary>
    /// Private so that instances come only from Load, which fills Version and registers the package
    /// as the first image.
    /// </summary>
    private Firmware( string filename ) {
      Version = new FirmwareVersion();
      Images = new System.Collections.Generic.List<FirmwareImage>();
      Filename = filename;
    }

    public static Firmware Load( string filename ) {
      using ( BPK2File f = new BPK2File( filename ) ) {

        // Verify and load Firmware firmware Bpack file format
        if (!f.Load()) {
          throw new Exception("Failed to validate update file");
        }

        // Parse all the required information for the firmware
        var updatefile = new Firmware(filename);
        // Writes straight into the fields of the FirmwareVersion created by the constructor; on
        // failure the half-built object is discarded with the exception.
        if (!f.GetVersion(out updatefile.Version.Version, out updatefile.Version.Level)) {
          throw new Exception("Failed to parse firmware version");
        }

        // Verify firmware version partition type exists (corrupt update)
        var version = f.GetPartition( BPK2PartitionType.BPK_TYPE_FWV );
        if ( version == null ) {
          throw new Exception( "Failed to find firmware version partition" );
        }

        // Here we split and move into new OOP structure which is part of the
        // migration from <=1.0.1.440 to >=1.1.0. The old images in 1.0.1.440
        // were directly referenced from within the bpk2 file, whereas everything
        // else from the firmware migrated across use the new XML firmware structure
        // which references images in external files.
        var update = new FirmwareImage("update.bpk2", System.IO.File.OpenRead(filename));
        updatefile.Images.Add(update);
        return updatefile;
      }
    }

    public void PrepareMigration(Version vers) {
      if ((vers.Major == 1) && (vers.Minor == 0 && vers.Build == 1 && vers.Revision <= 440)) {
        uint kernelchecksum;
        uint imagechecksum;
        using (BPK2File f = new BPK2File(Filename)) {
          
          // Verify and load Firmware firmware Bpack file format
          if (!f.Load()) {
            throw new Exception("Failed to validate update file");
          }

          // Add FIRMWARE.BIN to migration files
          var update = Images[0].Stream;
          update.Seek(0, System.IO.SeekOrigin.Begin);
          // The CRC reads the stream to its end, hence the rewinds before and after it so later
          // consumers start at offset zero.
          imagechecksum = BPK2File.crc(update) ^ 0xFFFFFFFF;
          update.Seek(0, System.IO.SeekOrigin.Begin);

          // Add KERNEL.BIN to migration files
          var kernel = f.GetPartition(BPK2PartitionType.BPK_TYPE_PBL);
          if (kernel == null) {
            throw new Exception("Failed to find bootloader partition");
          }
          // The kernel partition stream is kept as an image after the BPK2File is disposed, so it
          // must stay readable beyond this block.
          kernelchecksum = BPK2File.crc(kernel) ^ 0xFFFFFFFF;
          kernel.Seek(0, System.IO.SeekOrigin.Begin);
          var output = new FirmwareImage("kernel.bin", kernel);
          Images.Add(output);
        }

        // Add FIRMWARE.DESC to migration files
        {
          System.IO.Stream output = new System.IO.MemoryStream();
          // leaveOpen is true so disposing the writer flushes the XML without closing the
          // MemoryStream handed on as an image.
          using (System.IO.StreamWriter w = new System.IO.StreamWriter(
            output, System.Text.Encoding.UTF8, 2048, true)) {
            w.WriteLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            w.WriteLine(@"<firmware type=""AnimeoIP"">");
            w.WriteLine(@"<version major=""1"" minor=""0"" release=""1"" build=""9999"" qualificationlevel=""release""/>");
            w.WriteLine(@"<platforms>");
            w.WriteLine(@"<platform name=""picocom"">");
            w.WriteLine(@"<images>");
            // CRCs are written as eight lowercase hex digits, e.g. 0x1A2B becomes 00001a2b.
            Func<string, string, uint, string> gen = (img, file, crc) => {
              return string.Format(
              @"<image type=""{0}"" filename=""{1}"" crc=""{2}"" />",
                 img, file, crc.ToString("x8"));
            };
            w.WriteLine(gen("kernel", "kernel.bin", kernelchecksum));
            // The rootfs, uboot and ubootenv entries all point at the whole package file with one
            // shared checksum.
            w.WriteLine(gen("rootfs", "update.bpk2", imagechecksum));
            w.WriteLine(gen("uboot", "update.bpk2", imagechecksum));
            w.WriteLine(gen("ubootenv", "update.bpk2", imagechecksum));
            w.WriteLine(@"</images></platform></platforms></firmware>");
          }

          // Rewound after writing so the description is read from its start.
          output.Seek(0, System.IO.SeekOrigin.Begin);
          Images.Add(new FirmwareImage("firmware.desc", output));
        }
      }
    }

  }

  /// <summary>
  /// Represents a Firmare version
  /// </summary>
  public class FirmwareVersion {
    public Version Version;
    public string Level;

    public FirmwareVersion() {
      Version = new Version();
    }
    
    public override string ToString() {
      return string.Format("{0}.{1}.{2}.{3}-{4}", 
        Version.Major, Version.Minor, Version.Build, Version.Revision, Level);
    }
  }

  public class FirmwareImage {
    public FirmwareImage(string filename, System.IO.Stream stream) {
      Filename = filename;
      Stream = stream;
    }
    public string Filename {get;protected set;}
    public System.IO.Stream Stream {get;protected set;}
  }
}

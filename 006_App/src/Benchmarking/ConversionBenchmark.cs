/*
 * Times one run of an external converter program on a fixed source media file. Each run builds
 * device, resource and key-request objects and serializes media info carrying a chosen number of
 * merge positions. That XML goes into a MediaRecord, which is encrypted with a key derived from
 * the converter executable and written into a fresh work folder. The converter is then launched on
 * that record file, and the method waits for it to exit. The first call makes one untimed run with
 * no positions and pauses; every call then returns the time of a run with ten positions, or -1 if
 * the process exits non-zero.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using WelsaRio;
using WelsaRio.Plugin;
using WelsaRio.Util;
using App.Records;
using Diagnostics3;
using KeyExchange;
using MediaDeviceControl;
using MediaMetadataExport;
using Options2;
using ResourceStrings;
namespace Benchmarking
{
  [Obfuscation( Exclude = false, Feature = "stringencryption" )]
  internal class ConversionBenchmark
  {
    /// <summary>
    /// Static, so the warm-up is shared by all instances and runs once per process.
    /// </summary>
    private static bool warmedUp;
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal double MeasureConversionSeconds()
    {
      if ( !warmedUp )
      {
        // The untimed run and the two-second pause happen before the first measurement, so their
        // cost never enters a returned time.
        RunConversion( 0 );
        warmedUp = true;
        Log( StringTable.GetString( 91636 ) );
        Thread.Sleep( 2000 );
      }
      return RunConversion( 10 );
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    private double RunConversion( int positionCount )
    {
      string sourcePath = Path.Combine( HtkJSeBvm6As3dyZ716.SettingsStore.GetProgramFolder(), string.Concat( StringTable.GetString( 14514 ), Path.DirectorySeparatorChar, StringTable.GetString( 91738 ), Path.DirectorySeparatorChar, StringTable.GetString( 91760 ) ) );
      // A lowercased new GUID makes each run's work folder name unique, so runs do not share
      // files.
      string workName = StringTable.GetString( 91774 ) + Guid.NewGuid().ToString().ToLower();
      PropertyTable properties = new PropertyTable();
      ( (Hashtable)properties ).Add( Caching.StringTable.Text39, false );
      UpnpMediaDevice device = new UpnpMediaDevice( StringTable.GetString( 26930 ), StringTable.GetString( 91794 ), StringTable.GetString( 16754 ), properties );
      VideoResource resource = new VideoResource( workName, StringTable.GetString( 91832 ), string.Empty, sourcePath, string.Empty, string.Empty, DateTime.UtcNow, StringTable.GetString( 44366 ), (NameValueCollection)null, 5042L, 0, string.Empty, string.Empty );
      ContentKeyRequest keyRequest = new ContentKeyRequest( (SharedMediaFileInfo)resource, sourcePath, (Hashtable)null, device );
      keyRequest.SetFormat( MediaFormat.H264AACMpeg2TSVideo );
      MediaInfoSerializer serializer = new MediaInfoSerializer( sourcePath, SourceMediaInfoType.FFMpegMedia );
      serializer.SetIsExplicit( true );
      serializer.SetMetadata( MetadataContainer.Kbps2300 );
      // Every position is identical: PreRoll at offset 0 using the source file itself. A count of
      // 10 adds ten of them, and 0 adds none.
      for ( int i = 0; i < positionCount; i++ )
      {
        MergePosition position = new MergePosition( 0L, sourcePath, MergePositionType.PreRoll, 255 );
        serializer.AddPosition( position );
      }
      string mediaXml = serializer.SerializeToXml( resource, keyRequest );
      // workRoot ends with a separator, so appending workName gives the run's folder path
      // directly.
      string workRoot = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), string.Concat( StringTable.GetString( 14514 ), Path.DirectorySeparatorChar, StringTable.GetString( 14646 ), Path.DirectorySeparatorChar, StringTable.GetString( 16754 ), Path.DirectorySeparatorChar ) );
      string outputPath = Path.Combine( workRoot + workName, StringTable.GetString( 91854 ) );
      Directory.CreateDirectory( workRoot + workName );
      string converterPath = Path.Combine( HtkJSeBvm6As3dyZ716.SettingsStore.GetProgramFolder(), string.Concat( StringTable.GetString( 14514 ), Path.DirectorySeparatorChar, StringTable.GetString( 37114 ) ) );
      MediaRecord record = new MediaRecord();
      record.Label = null;
      record.Result = mediaXml;
      record.WorkName = workName;
      record.Length = -1L;
      record.LocalAddress = IPAddress.Loopback.ToString();
      record.StatusText = StringTable.GetString( 26930 );
      record.OutputPath = outputPath;
      record.HostAddress = IPAddress.Loopback.ToString();
      record.RemoteAddress = IPAddress.None.ToString();
      record.Timestamp = DateTime.UtcNow;
      // The key comes from the converter file launched below, so the record is encrypted for that
      // program's exact bytes.
      string recordXml = record.ToXmlForFile( converterPath );
      string recordPath = Path.Combine( workRoot + workName, Guid.NewGuid().ToString( StringTable.GetString( 38134 ) ) );
      File.WriteAllText( recordPath, recordXml );
      Log( StringTable.GetString( 91868 ) + positionCount );
      Process process = new Process();
      process.StartInfo.FileName = converterPath;
      process.StartInfo.Arguments = StringTable.GetString( 91942 ) + recordPath + StringTable.GetString( 26948 );
      process.StartInfo.UseShellExecute = false;
      process.StartInfo.CreateNoWindow = true;
      // Timing spans process start through exit, so it includes converter startup as well as the
      // conversion.
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      process.Start();
      process.WaitForExit();
      stopwatch.Stop();
      // Cleanup runs before the exit code is checked, so failed runs also remove their folder.
      DeleteDirectory( new DirectoryInfo( workRoot + workName ) );
      if ( process.ExitCode != 0 )
      {
        // Callers must treat a negative result as a failed run, not as a duration.
        return -1d;
      }
      TimeSpan elapsed = stopwatch.Elapsed;
      return elapsed.TotalSeconds;
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    private void DeleteDirectory( DirectoryInfo directory )
    {
      // Files are deleted first, then subfolders recursively, and the emptied folder last. Any
      // exception silently stops work at that level and leaves the rest in place.
      try
      {
        FileInfo[] files = directory.GetFiles();
        for ( int i = 0; i < files.Length; i++ )
        {
          File.Delete( files[i].FullName );
        }
        DirectoryInfo[] subdirectories = directory.GetDirectories();
        for ( int i = 0; i < subdirectories.Length; i++ )
        {
          DeleteDirectory( subdirectories[i] );
        }
        Directory.Delete( directory.FullName );
      }
      catch ( Exception )
      {
      }
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    private void Log( string message )
    {
      LogWriter.Write( StringTable.GetString( 91954 ) + message );
    }
  }
}

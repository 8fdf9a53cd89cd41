/*
 * Static adapters, each forwarding one call to the .NET framework or to the zip types (ZipEntry,
 * Stream, Crc32, ZipExtraData, TestStatus, IEntryFactory and others) and returning the result, or
 * nothing. Most take their targets and arguments as plain object and cast them to the concrete
 * type first. A cast to the wrong type throws InvalidCastException before the wrapped member runs,
 * and a null target usually fails with NullReferenceException. Every method carries
 * MethodImplOptions.NoInlining, so the JIT keeps each one as its own call. No fields are declared,
 * so the methods share no state; order matters only where the wrapped API requires it, as with
 * monitor enter and exit, enumerator MoveNext before Current, and building extra data.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Encryption;
using ICSharpCode.SharpZipLib.Checksums;
namespace ICSharpCode.SharpZipLib.Zip
{
    public partial class ZipFile : IEnumerable, IDisposable
    {
        #region Support Methods
        /// <summary>
        /// Hands the string to ZipConstants.ConvertToArray without flags. The overload at the end
        /// of the region also passes the entry flags, so its conversion can depend on them; use
        /// that one when the flags are known.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConvertStringToArray(object a)
        {
            return ZipConstants.ConvertToArray((string)a);
        }

        /// <summary>
        /// Expects a byte[]. The keys from PkzipClassic.GenerateKeys come back typed as object, so
        /// callers cast them back before use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GeneratePkzipKeys(object a)
        {
            return PkzipClassic.GenerateKeys((byte[])a);
        }

        /// <summary>
        /// Makes one parameterless static call and returns nothing. Any exception it raises reaches
        /// the caller unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            cH8IXcwQY4Peh2qpAn.xrUtBVoaXtCT6B0w6a.zwLOo2nzDS36B();
        }

        /// <summary>
        /// Passes the integer through unchanged and returns the callee's result as object, so
        /// callers cast it to the type they need.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupString(int a)
        {
            return vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(a);
        }

        /// <summary>
        /// Wraps File.Open with the caller's mode, access and share settings. A null path throws
        /// ArgumentNullException, and FileMode.Open on a missing file throws FileNotFoundException.
        /// The share argument decides whether other handles can open the file while this one is
        /// alive. The returned FileStream belongs to the caller and must be disposed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenFile(object a, FileMode b, FileAccess c, FileShare d)
        {
            return File.Open((string)a, b, c, d);
        }

        /// <summary>
        /// Test this before StreamLength, SeekStream or StreamPosition, because those throw
        /// NotSupportedException on streams that cannot seek.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StreamCanSeek(object a)
        {
            return ((Stream)a).CanSeek;
        }

        /// <summary>
        /// The cast succeeds only for a FileStream. Any other stream, such as a MemoryStream,
        /// throws InvalidCastException, so check the stream's type first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FileStreamName(object a)
        {
            return ((FileStream)a).Name;
        }

        /// <summary>
        /// Stream.Length throws NotSupportedException when CanSeek is false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long StreamLength(object a)
        {
            return ((Stream)a).Length;
        }

        /// <summary>
        /// Calls the archive's Dispose(bool) overload, which this class can reach whatever its
        /// access level. The flag is passed through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeArchive(object a, bool disposing)
        {
            ((ZipFile)a).Dispose(disposing);
        }

        /// <summary>
        /// After this call the runtime no longer runs the object's finalizer. A null argument
        /// throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SuppressFinalization(object a)
        {
            GC.SuppressFinalize(a);
        }

        /// <summary>
        /// File.Create creates the file, or truncates an existing one to zero length. It returns a
        /// read-write FileStream that other handles cannot share until it is disposed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateFile(object a)
        {
            return File.Create((string)a);
        }

        /// <summary>
        /// Stream.CanWrite lets callers check that a stream accepts output before they write
        /// archive data to it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StreamCanWrite(object a)
        {
            return ((Stream)a).CanWrite;
        }

        /// <summary>
        /// The clone is typed object and must be cast back to ZipEntry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CloneEntry(object a)
        {
            return ((ZipEntry)a).Clone();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EntryName(object a)
        {
            return ((ZipEntry)a).Name;
        }

        /// <summary>
        /// Returned as object so it can be passed straight in as the culture argument of
        /// CompareStrings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object InvariantCulture()
        {
            return CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Returns a negative value, zero or a positive value. When c is true, case is ignored, so
        /// "A.TXT" against "a.txt" gives 0. A null string sorts before any non-null string, and two
        /// nulls compare equal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int CompareStrings(object a, object b, bool c, object d)
        {
            return string.Compare((string)a, (string)b, c, (CultureInfo)d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long EntryZipFileIndex(object a)
        {
            return ((ZipEntry)a).ZipFileIndex;
        }

        /// <summary>
        /// Casting both sides to string selects string's != operator, which compares contents.
        /// Comparing the raw objects would compare references, so two equal names built separately
        /// would count as different. Two nulls are equal; null and "" differ.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringsDiffer(object a, object b)
        {
            return (string)a != (string)b;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static CompressionMethod EntryCompressionMethod(object a)
        {
            return ((ZipEntry)a).CompressionMethod;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long EntryCompressedSize(object a)
        {
            return ((ZipEntry)a).CompressedSize;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryIsCrypted(object a)
        {
            return ((ZipEntry)a).IsCrypted;
        }

        /// <summary>
        /// string.Concat(object, object) treats null as empty and calls ToString on anything else.
        /// For example, ("Entry ", 5) gives "Entry 5", and a null part simply disappears instead of
        /// throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object a, object b)
        {
            return string.Concat(a, b);
        }

        /// <summary>
        /// The delegate runs synchronously on the calling thread, and any exception it throws
        /// propagates to the caller. A null handler throws NullReferenceException, so callers test
        /// for a handler before invoking it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeTestHandler(object a, object b, object c)
        {
            ((ZipTestResultHandler)a).Invoke((TestStatus)b, (string)c);
        }

        /// <summary>
        /// Records on the status object which entry the next reports refer to.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStatusEntry(object a, object b)
        {
            ((TestStatus)a).SetEntry((ZipEntry)b);
        }

        /// <summary>
        /// Updates the operation stage reported through the status object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStatusOperation(object a, TestOperation operation)
        {
            ((TestStatus)a).SetOperation(operation);
        }

        /// <summary>
        /// Increments the status object's error tally; StatusErrorCount reads the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddStatusError(object a)
        {
            ((TestStatus)a).AddError();
        }

        /// <summary>
        /// Reads the exception's text, for example to pass on as the message argument of
        /// InvokeTestHandler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ExceptionMessage(object a)
        {
            return ((Exception)a).Message;
        }

        /// <summary>
        /// Fills the single placeholder {0}: ("Entry {0} failed", "a.txt") gives "Entry a.txt
        /// failed". A null format throws ArgumentNullException, and a {1} placeholder throws
        /// FormatException because only one argument is supplied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatString(object a, object b)
        {
            return string.Format((string)a, b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryIsFile(object a)
        {
            return ((ZipEntry)a).IsFile;
        }

        /// <summary>
        /// Folds count bytes starting at offset into the running checksum; the range must lie
        /// within the buffer. Feeding consecutive chunks gives the same value as one call over all
        /// the bytes, and CrcValue reads the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UpdateCrc(object a, object b, int offset, int count)
        {
            ((Crc32)a).Update((byte[])b, offset, count);
        }

        /// <summary>
        /// Stores the running total of bytes tested on the status object so a handler can report
        /// progress.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStatusBytesTested(object a, long value)
        {
            ((TestStatus)a).SetBytesTested(value);
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than requested, and it returns 0 only at the end of
        /// the stream. Callers must loop until they have enough bytes or see 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ReadStream(object a, object b, int c, int d)
        {
            return ((Stream)a).Read((byte[])b, c, d);
        }

        /// <summary>
        /// The cast throws InvalidCastException for objects that do not implement IDisposable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object a)
        {
            ((IDisposable)a).Dispose();
        }

        /// <summary>
        /// Both CRC readers return long, so a stored checksum and a computed one can be compared
        /// directly without sign problems.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long EntryCrc(object a)
        {
            return ((ZipEntry)a).Crc;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long CrcValue(object a)
        {
            return ((Crc32)a).Value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int EntryFlags(object a)
        {
            return ((ZipEntry)a).Flags;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryLocalHeaderRequiresZip64(object a)
        {
            return ((ZipEntry)a).LocalHeaderRequiresZip64;
        }

        /// <summary>
        /// The zip64 flag selects 32-bit or 64-bit size fields in the data descriptor, which the
        /// ZIP format places after an entry's data. The values land in the DescriptorData object,
        /// and DescriptorCrc, DescriptorCompressedSize and DescriptorSize read them back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void HelperReadDataDescriptor(object a, bool zip64, object b)
        {
            ((ZipHelperStream)a).ReadDataDescriptor(zip64, (DescriptorData)b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long DescriptorCrc(object a)
        {
            return ((DescriptorData)a).Crc;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long DescriptorCompressedSize(object a)
        {
            return ((DescriptorData)a).CompressedSize;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long EntrySize(object a)
        {
            return ((ZipEntry)a).Size;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long DescriptorSize(object a)
        {
            return ((DescriptorData)a).Size;
        }

        /// <summary>
        /// Reads the number of errors recorded through AddStatusError.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int StatusErrorCount(object a)
        {
            return ((TestStatus)a).ErrorCount;
        }

        /// <summary>
        /// Each call must be matched by one ExitMonitor on the same object from the same thread,
        /// normally in a finally block. Monitor is reentrant, so nested enters need as many exits.
        /// A null argument throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnterMonitor(object a)
        {
            System.Threading.Monitor.Enter(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long EntryOffset(object a)
        {
            return ((ZipEntry)a).Offset;
        }

        /// <summary>
        /// Returns the new absolute position. For example, seeking -10 from SeekOrigin.End on a
        /// 100-byte stream returns 90. Streams that cannot seek throw NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long SeekStream(object a, long b, SeekOrigin c)
        {
            return ((Stream)a).Seek(b, c);
        }

        /// <summary>
        /// Fills the whole array from the stream's current position, whereas ReadStream may stop
        /// short.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReadStreamFully(object a, object b)
        {
            StreamUtils.ReadFully((Stream)a, (byte[])b);
        }

        /// <summary>
        /// Returns whether an extra-data block with that header ID is present. Check the result
        /// before reading with ReadExtraLong.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FindExtraData(object a, int headerID)
        {
            return ((ZipExtraData)a).Find(headerID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ReadExtraLong(object a)
        {
            return ((ZipExtraData)a).ReadLong();
        }

        /// <summary>
        /// Instance form that asks about the entry's own compression method. The static form
        /// further down takes a CompressionMethod value directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryIsCompressionMethodSupported(object a)
        {
            return ((ZipEntry)a).IsCompressionMethodSupported();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int EntryVersion(object a)
        {
            return ((ZipEntry)a).Version;
        }

        /// <summary>
        /// Reverse of the flags overload of ConvertStringToArray: the same flags value is passed
        /// through to ConvertToStringExt unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConvertBytesToString(int flags, object a)
        {
            return ZipConstants.ConvertToStringExt(flags, (byte[])a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryIsDirectory(object a)
        {
            return ((ZipEntry)a).IsDirectory;
        }

        /// <summary>
        /// Passes the relaxed flag through unchanged. The wrapper itself throws only when the
        /// argument is not a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsValidEntryName(object a, bool relaxed)
        {
            return ZipNameTransform.IsValidName((string)a, relaxed);
        }

        /// <summary>
        /// Two-argument form, filling {0} with b and {1} with c. A {2} placeholder throws
        /// FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatString(object a, object b, object c)
        {
            return string.Format((string)a, b, c);
        }

        /// <summary>
        /// Throws SynchronizationLockException if the calling thread does not hold the lock taken
        /// by EnterMonitor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExitMonitor(object a)
        {
            System.Threading.Monitor.Exit(a);
        }

        /// <summary>
        /// Reads the factory's current name transform, for example so it can be restored later
        /// through SetFactoryNameTransform.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FactoryNameTransform(object a)
        {
            return ((IEntryFactory)a).NameTransform;
        }

        /// <summary>
        /// Replaces the factory's name transform; entries the factory creates afterwards go through
        /// the new transform.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFactoryNameTransform(object a, object b)
        {
            ((IEntryFactory)a).NameTransform = (INameTransform)b;
        }

        /// <summary>
        /// Returns the zero-based index of the new item, which equals Count before the call. Null
        /// and duplicate items are accepted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int AddToList(object a, object b)
        {
            return ((ArrayList)a).Add(b);
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException when the key already exists and
        /// ArgumentNullException for a null key, so it cannot overwrite an entry the way indexer
        /// assignment can.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddToTable(object a, object b, object c)
        {
            ((Hashtable)a).Add(b, c);
        }

        /// <summary>
        /// ArrayList.Sort is not stable, so items the comparer finds equal may change their
        /// relative order. A null comparer falls back to each item's IComparable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SortList(object a, object b)
        {
            ((ArrayList)a).Sort((IComparer)b);
        }

        /// <summary>
        /// The enumerator starts before the first item. Call EnumeratorMoveNext and get true before
        /// reading EnumeratorCurrent. Changing the list afterwards makes the next MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ListEnumerator(object a)
        {
            return ((ArrayList)a).GetEnumerator();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EnumeratorCurrent(object a)
        {
            return ((IEnumerator)a).Current;
        }

        /// <summary>
        /// Valid indexes for ListItem and SetListItem run from 0 to Count - 1; anything else throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ListCount(object a)
        {
            return ((ArrayList)a).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ListItem(object a, int b)
        {
            return ((ArrayList)a)[b];
        }

        /// <summary>
        /// Forwards to a ZipUpdate member and returns its result as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUpdateValue(object a)
        {
            return ((ZipFile.ZipUpdate)a).is3hGdqNZ8();
        }

        /// <summary>
        /// Passes the long value to a ZipUpdate member unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyUpdateValue(object a, long b)
        {
            ((ZipFile.ZipUpdate)a).DDahMQ0vLU(b);
        }

        /// <summary>
        /// Returns false once the enumerator has moved past the last item; Current must not be read
        /// after that.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EnumeratorMoveNext(object a)
        {
            return ((IEnumerator)a).MoveNext();
        }

        /// <summary>
        /// Removes every key and value; the table stays usable for later AddToTable calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearTable(object a)
        {
            ((Hashtable)a).Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTextData(object a)
        {
            return ((ZipFile.Ct86x7gnUQ8rNkHoyPC)a).MBThaJPeCp();
        }

        /// <summary>
        /// The entry count, central directory size and start offset are passed in that order,
        /// together with the final byte array, unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteEndOfCentralDirectory(object a, long noOfEntries, long sizeEntries, long startOfCentralDirectory, object b)
        {
            ((ZipHelperStream)a).WriteEndOfCentralDirectory(noOfEntries, sizeEntries, startOfCentralDirectory, (byte[])b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTextCount(object a)
        {
            return ((ZipFile.Ct86x7gnUQ8rNkHoyPC)a).YiThHbc0PG();
        }

        /// <summary>
        /// Assignment replaces the item at an existing index; it cannot grow the list, so an index
        /// equal to Count throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetListItem(object a, int b, object c)
        {
            ((ArrayList)a)[b] = c;
        }

        /// <summary>
        /// Static form that checks a CompressionMethod value on its own, without needing an entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsCompressionMethodSupported(CompressionMethod method)
        {
            return ZipEntry.IsCompressionMethodSupported(method);
        }

        /// <summary>
        /// The factory builds an entry from the name; the overload below also takes a flag that is
        /// passed through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object MakeFileEntry(object a, object b)
        {
            return ((IEntryFactory)a).MakeFileEntry((string)b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryIsUnicodeText(object a, bool value)
        {
            ((ZipEntry)a).IsUnicodeText = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCompressionMethod(object a, CompressionMethod value)
        {
            ((ZipEntry)a).CompressionMethod = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object MakeFileEntry(object a, object b, bool useFileSystem)
        {
            return ((IEntryFactory)a).MakeFileEntry((string)b, useFileSystem);
        }

        /// <summary>
        /// Directory counterpart of MakeFileEntry; the factory decides how the name is shaped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object MakeDirectoryEntry(object a, object b)
        {
            return ((IEntryFactory)a).MakeDirectoryEntry((string)b);
        }

        /// <summary>
        /// Writes one byte at the stream's current position and advances it by one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteStreamByte(object a, byte b)
        {
            ((Stream)a).WriteByte(b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUpdateObject(object a)
        {
            return ((ZipFile.ZipUpdate)a).SNphd7ritp();
        }

        /// <summary>
        /// Stream.Position throws NotSupportedException on streams that cannot seek, like
        /// StreamLength.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long StreamPosition(object a)
        {
            return ((Stream)a).Position;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryOffset(object a, long value)
        {
            ((ZipEntry)a).Offset = value;
        }

        /// <summary>
        /// Private, unlike the other adapters, so only code inside ZipFile can read an update's
        /// Command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ZipFile.UpdateCommand GetUpdateCommand(object a)
        {
            return ((ZipFile.ZipUpdate)a).Command;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCompressedSize(object a, long value)
        {
            ((ZipEntry)a).CompressedSize = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCrc(object a, long value)
        {
            ((ZipEntry)a).Crc = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryFlags(object a, int value)
        {
            ((ZipEntry)a).Flags = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryIsCrypted(object a, bool value)
        {
            ((ZipEntry)a).IsCrypted = value;
        }

        /// <summary>
        /// Sets the entry's forced-Zip64 state, which EntryIsZip64Forced reports back; there is no
        /// matching wrapper here that clears it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ForceEntryZip64(object a)
        {
            ((ZipEntry)a).ForceZip64();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long EntryDosTime(object a)
        {
            return ((ZipEntry)a).DosTime;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryHasCrc(object a)
        {
            return ((ZipEntry)a).HasCrc;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyUpdateValue2(object a, long b)
        {
            ((ZipFile.ZipUpdate)a).Udjhf6Z6Pv(b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyUpdateValue3(object a, long b)
        {
            ((ZipFile.ZipUpdate)a).dPKhhja1Hg(b);
        }

        /// <summary>
        /// Overload that passes the entry flags through as well, so the conversion can depend on
        /// them; pair it with ConvertBytesToString using the same flags.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConvertStringToArray(int flags, object a)
        {
            return ZipConstants.ConvertToArray(flags, (string)a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EntryExtraData(object a)
        {
            return ((ZipEntry)a).ExtraData;
        }

        /// <summary>
        /// StartExtraEntry, AddExtraLong and AddExtraEntry wrap the steps for building an
        /// extra-data block. Start a new entry, append its values, then add it under a header ID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartExtraEntry(object a)
        {
            ((ZipExtraData)a).StartNewEntry();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddExtraLong(object a, long toAdd)
        {
            ((ZipExtraData)a).AddLeLong(toAdd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddExtraEntry(object a, int headerID)
        {
            ((ZipExtraData)a).AddNewEntry(headerID);
        }

        /// <summary>
        /// Returns whether an entry with that header ID was found and removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool DeleteExtraEntry(object a, int headerID)
        {
            return ((ZipExtraData)a).Delete(headerID);
        }

        /// <summary>
        /// Returns the extra data's bytes as object; they can be stored back on an entry with
        /// SetEntryExtraData.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExtraEntryData(object a)
        {
            return ((ZipExtraData)a).GetEntryData();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryExtraData(object a, object b)
        {
            ((ZipEntry)a).ExtraData = (byte[])b;
        }

        /// <summary>
        /// Stream.Write either writes all d bytes from index c or throws; it never writes only part
        /// of the range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteStream(object a, object b, int c, int d)
        {
            ((Stream)a).Write((byte[])b, c, d);
        }

        /// <summary>
        /// Reports how far reading within the extra data has advanced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ExtraCurrentReadIndex(object a)
        {
            return ((ZipExtraData)a).CurrentReadIndex;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryIsZip64Forced(object a)
        {
            return ((ZipEntry)a).IsZip64Forced();
        }

        /// <summary>
        /// The central-header test is separate from the local-header one, so the two headers of one
        /// entry can need Zip64 independently.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool EntryCentralHeaderRequiresZip64(object a)
        {
            return ((ZipEntry)a).CentralHeaderRequiresZip64;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EntryComment(object a)
        {
            return ((ZipEntry)a).Comment;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int EntryExternalFileAttributes(object a)
        {
            return ((ZipEntry)a).ExternalFileAttributes;
        }

        /// <summary>
        /// Encoding.ASCII maps every character above 0x7F to '?', so "é.txt" encodes as "?.txt". A
        /// null string passed to EncodingGetBytes throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AsciiEncoding()
        {
            return Encoding.ASCII;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EncodingGetBytes(object a, object b)
        {
            return ((Encoding)a).GetBytes((string)b);
        }

        /// <summary>
        /// Releases the archive storage. The cast throws if the object is not an IArchiveStorage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeStorage(object a)
        {
            ((IArchiveStorage)a).Dispose();
        }

        /// <summary>
        /// File-name form of the transform; TransformDirectoryName below applies the directory form
        /// to the same kind of string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TransformFileName(object a, object b)
        {
            return ((INameTransform)a).TransformFile((string)b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TransformDirectoryName(object a, object b)
        {
            return ((INameTransform)a).TransformDirectory((string)b);
        }
        #endregion
    }
}

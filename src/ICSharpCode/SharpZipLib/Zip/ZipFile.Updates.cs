/*
 * Holds pending archive changes and the plumbing that carries them out. ZipUpdate pairs a ZipEntry
 * with its content, taken from either a file name or an IStaticDataSource, and each constructor
 * shown starts it as an Add command. UpdateComparer sorts updates so copied and modified entries
 * come ahead of the rest, in archive offset order. The remaining static members each cast their
 * object arguments to a concrete type and forward to one member of it, so a wrong argument type
 * fails with InvalidCastException at the cast rather than inside the called member.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Encryption;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
namespace ICSharpCode.SharpZipLib.Zip
{
	public partial class ZipFile : IEnumerable, IDisposable
	{
		private partial class ZipUpdate
		{
			private ZipEntry entry;

			private object outputEntry;

			/// <summary>
			/// Only the constructors taking an IStaticDataSource set this; the file-name
			/// constructors set fileName instead, so each constructor fills exactly one of the two
			/// content sources.
			/// </summary>
			private IStaticDataSource dataSource;

			private string fileName;

			private UpdateCommand command;

			/// <summary>
			/// The three positions start at -1 in every constructor.
			/// </summary>
			private long firstPosition;

			private long secondPosition;

			private long thirdPosition;

			/// <summary>
			/// Adds an entry whose content comes from the named file; the caller's ZipEntry
			/// reference is stored as given.
			/// </summary>
			public ZipUpdate(string fileName, ZipEntry entry)
			{
				command = UpdateCommand.Add;
				this.entry = entry;
				this.fileName = fileName;
				firstPosition = -1L;
				secondPosition = -1L;
				thirdPosition = -1L;
			}

			/// <summary>
			/// Builds a fresh ZipEntry from the name and applies the requested compression method,
			/// so no caller-supplied entry settings carry over.
			/// </summary>
			[Obsolete]
			public ZipUpdate(string fileName, string entryName, CompressionMethod compressionMethod)
			{
				command = UpdateCommand.Add;
				entry = new ZipEntry(entryName);
				entry.CompressionMethod = compressionMethod;
				this.fileName = fileName;
				firstPosition = -1L;
				secondPosition = -1L;
				thirdPosition = -1L;
			}

			/// <summary>
			/// Defaults the compression method to Deflated by chaining to the three-argument
			/// constructor.
			/// </summary>
			[Obsolete]
			public ZipUpdate(string fileName, string entryName)
				: this(fileName, entryName, CompressionMethod.Deflated)
			{
			}

			/// <summary>
			/// Same as the file-name variant, except the content comes from dataSource and fileName
			/// stays null.
			/// </summary>
			[Obsolete]
			public ZipUpdate(IStaticDataSource dataSource, string entryName, CompressionMethod compressionMethod)
			{
				command = UpdateCommand.Add;
				entry = new ZipEntry(entryName);
				entry.CompressionMethod = compressionMethod;
				this.dataSource = dataSource;
				firstPosition = -1L;
				secondPosition = -1L;
				thirdPosition = -1L;
			}

			/// <summary>
			/// Keeps the caller's entry and data source as given, with no compression method
			/// applied here.
			/// </summary>
			public ZipUpdate(IStaticDataSource dataSource, ZipEntry entry)
			{
				command = UpdateCommand.Add;
				this.dataSource = dataSource;
				this.entry = entry;
				firstPosition = -1L;
				secondPosition = -1L;
				thirdPosition = -1L;
			}
		}

		/// <summary>
		/// Arguments that are null or not a ZipUpdate both become null through the as casts and are
		/// ranked as null.
		/// </summary>
		private class UpdateComparer : IComparer
		{
			public int Compare(object a, object b)
			{
				ZipUpdate first = a as ZipUpdate;
				ZipUpdate second = b as ZipUpdate;
				int result;
				// A null sorts before any update, and two nulls compare equal, so nulls collect at
				// the front of a sorted list.
				if (first == null)
				{
					result = (second == null) ? 0 : -1;
				}
				else if (second == null)
				{
					result = 1;
				}
				else
				{
					// Copy and Modify rank 0 and every other command, such as Add, ranks 1; for
					// example Copy against Add gives 0 - 1 = -1, so the Copy sorts first.
					int firstRank = (first.Command == UpdateCommand.Copy || first.Command == UpdateCommand.Modify) ? 0 : 1;
					int secondRank = (second.Command == UpdateCommand.Copy || second.Command == UpdateCommand.Modify) ? 0 : 1;
					result = firstRank - secondRank;
					if (result == 0)
					{
						// Ties are broken by the Offset of the ZipEntry that is3hGdqNZ8 returns;
						// the cast throws if that value is some other type. For example, two
						// Copies at offsets 500 and 200 give 300, mapped to 1, so the one at 200
						// comes first.
						long offsetDifference = ((ZipEntry)first.is3hGdqNZ8()).Offset - ((ZipEntry)second.is3hGdqNZ8()).Offset;
						// Reducing the long difference to its sign avoids the truncation a direct
						// cast to int would cause for offsets more than int.MaxValue apart.
						if (offsetDifference < 0L)
						{
							result = -1;
						}
						else if (offsetDifference == 0L)
						{
							result = 0;
						}
						else
						{
							result = 1;
						}
					}
				}
				return result;
			}
		}

		internal static int MinOfInts(int a, int b)
		{
			return Math.Min(a, b);
		}

		/// <summary>
		/// Setting Position on a stream that cannot seek throws NotSupportedException.
		/// </summary>
		internal static void SetStreamPosition(object a, long b)
		{
			((Stream)a).Position = b;
		}

		internal static bool TableContainsKey(object a, object b)
		{
			return ((Hashtable)a).ContainsKey(b);
		}

		/// <summary>
		/// The Hashtable indexer returns null for a missing key, so a null result cannot tell a
		/// missing key from a stored null; TableContainsKey can.
		/// </summary>
		internal static object TableGetValue(object a, object b)
		{
			return ((Hashtable)a)[b];
		}

		internal static void SetDeflaterStreamOwner(object a, bool value)
		{
			((DeflaterOutputStream)a).IsStreamOwner = value;
		}

		/// <summary>
		/// This and the other GetUpdate helpers return whatever the ZipUpdate's own members give,
		/// unchanged.
		/// </summary>
		internal static object GetUpdateFirstObject(object a)
		{
			return ((ZipUpdate)a).HxmhDbWIK5();
		}

		internal static object GetUpdateSecondObject(object a)
		{
			return ((ZipUpdate)a).iHdhbYSND4();
		}

		internal static object GetDynamicSource(object a, object b, object c)
		{
			return ((IDynamicDataSource)a).GetSource((ZipEntry)b, (string)c);
		}

		internal static void SetEntrySize(object a, long value)
		{
			((ZipEntry)a).Size = value;
		}

		internal static void ProcessUpdate(object a, object b)
		{
			((ZipFile)a).KElAWvUhFu((ZipUpdate)b);
		}

		internal static object GetEntryObject(object a, object b)
		{
			return ((ZipFile)a).wJwAMSNYUA((ZipEntry)b);
		}

		internal static int HelperWriteDataDescriptor(object a, object b)
		{
			return ((ZipHelperStream)a).WriteDataDescriptor((ZipEntry)b);
		}

		internal static long GetUpdateFirstLong(object a)
		{
			return ((ZipUpdate)a).RTDhTqtlHQ();
		}

		internal static FileUpdateMode GetStorageUpdateMode(object a)
		{
			return ((IArchiveStorage)a).UpdateMode;
		}

		internal static object StorageMakeTemporaryCopy(object a, object b)
		{
			return ((IArchiveStorage)a).MakeTemporaryCopy((Stream)b);
		}

		internal static void SetHelperStreamOwner(object a, bool value)
		{
			((ZipHelperStream)a).IsStreamOwner = value;
		}

		internal static void CloseAnyStream(object a)
		{
			((Stream)a).Close();
		}

		internal static object StorageOpenForDirectUpdate(object a, object b)
		{
			return ((IArchiveStorage)a).OpenForDirectUpdate((Stream)b);
		}

		internal static long HelperLocateBlock(object a, int signature, long endLocation, int minimumBlockSize, int maximumVariableData)
		{
			return ((ZipHelperStream)a).LocateBlockWithSignature(signature, endLocation, minimumBlockSize, maximumVariableData);
		}

		internal static void HelperWriteShort(object a, int value)
		{
			((ZipHelperStream)a).WriteLEShort(value);
		}

		internal static void SetStreamLength(object a, long b)
		{
			((Stream)a).SetLength(b);
		}

		internal static object StorageConvertTemporaryToFinal(object a)
		{
			return ((IArchiveStorage)a).ConvertTemporaryToFinal();
		}

		internal static object StorageGetTemporaryOutput(object a)
		{
			return ((IArchiveStorage)a).GetTemporaryOutput();
		}

		/// <summary>
		/// Create here is a static member of ZipFile taking a Stream.
		/// </summary>
		internal static object CreateFromStream(object a)
		{
			return Create((Stream)a);
		}

		internal static void SetFileUseZip64(object a, UseZip64 value)
		{
			((ZipFile)a).UseZip64 = value;
		}

		/// <summary>
		/// Array.Clone makes a shallow copy: a new array whose elements are the same references.
		/// </summary>
		internal static object CloneArray(object a)
		{
			return ((Array)a).Clone();
		}

		internal static int GetEntryNumber(object a, object b)
		{
			return ((ZipFile)a).egcAdg6p6x((ZipEntry)b);
		}

		internal static long GetUpdateSecondLong(object a)
		{
			return ((ZipUpdate)a).RXOhRyC2Fg();
		}

		internal static void ApplyIntValue(object a, int b)
		{
			((ZipFile)a).Df7Ain6ieK(b);
		}

		internal static long GetUpdateThirdLong(object a)
		{
			return ((ZipUpdate)a).jXmhAO6R0C();
		}

		internal static void ApplyLongValue(object a, long b)
		{
			((ZipFile)a).WKtADODvtA(b);
		}

		internal static void CloseZipFile(object a)
		{
			((ZipFile)a).Close();
		}

		internal static object GetZipFileName(object a)
		{
			return ((ZipFile)a).Name;
		}

		/// <summary>
		/// File.Delete does not throw when the file is absent, but does throw when the directory is
		/// missing or the file is in use.
		/// </summary>
		internal static void DeleteFileAtPath(object a)
		{
			File.Delete((string)a);
		}

		internal static void FlushStream(object a)
		{
			((Stream)a).Flush();
		}

		/// <summary>
		/// Returns the next byte as 0 to 255, or -1 at end of stream.
		/// </summary>
		internal static int ReadStreamByte(object a)
		{
			return ((Stream)a).ReadByte();
		}

		/// <summary>
		/// The byte-to-text conversions are left to ZipConstants; the Ext variant also passes flags
		/// and a byte count, so only count bytes are decoded.
		/// </summary>
		internal static object BytesToString(object a)
		{
			return ZipConstants.ConvertToString((byte[])a);
		}

		internal static int MaxOfInts(int a, int b)
		{
			return Math.Max(a, b);
		}

		internal static void ReadStreamFully(object a, object b, int offset, int count)
		{
			StreamUtils.ReadFully((Stream)a, (byte[])b, offset, count);
		}

		internal static object BytesToStringExt(int flags, object a, int count)
		{
			return ZipConstants.ConvertToStringExt(flags, (byte[])a, count);
		}

		internal static void SetEntryDosTime(object a, long value)
		{
			((ZipEntry)a).DosTime = value;
		}

		internal static void SetEntryIndex(object a, long value)
		{
			((ZipEntry)a).ZipFileIndex = value;
		}

		internal static void SetEntryExternalAttributes(object a, int value)
		{
			((ZipEntry)a).ExternalFileAttributes = value;
		}

		internal static void SetEntryCheckValue(object a, byte value)
		{
			((ZipEntry)a).CryptoCheckValue = value;
		}

		internal static void ProcessEntryExtraData(object a, bool localHeader)
		{
			((ZipEntry)a).ProcessExtraData(localHeader);
		}

		internal static void SetEntryComment(object a, object b)
		{
			((ZipEntry)a).Comment = (string)b;
		}

		/// <summary>
		/// The key and IV arrays are handed straight to the algorithm, which checks their sizes
		/// itself.
		/// </summary>
		internal static object CreateAlgorithmDecryptor(object a, object b, object c)
		{
			return ((SymmetricAlgorithm)a).CreateDecryptor((byte[])b, (byte[])c);
		}

		internal static void InvokeObjectPair(object a, object b)
		{
			rWwAVGiPM3(a, b);
		}

		internal static int GetEntryAesSaltLength(object a)
		{
			return ((ZipEntry)a).AESSaltLen;
		}

		/// <summary>
		/// string.Concat over an object array treats null elements as empty strings.
		/// </summary>
		internal static object ConcatObjects(object a)
		{
			return string.Concat((object[])a);
		}

		internal static int GetEntryAesKeySize(object a)
		{
			return ((ZipEntry)a).AESKeySize;
		}

		internal static object GetPasswordVerifier(object a)
		{
			return ((ZipAESTransform)a).PwdVerifier;
		}

		internal static object CreateAlgorithmEncryptor(object a, object b, object c)
		{
			return ((SymmetricAlgorithm)a).CreateEncryptor((byte[])b, (byte[])c);
		}

		internal static void InvokeObjectLong(object a, long b)
		{
			ky9Aklmecs(a, b);
		}

		internal static byte GetEntryCheckValue(object a)
		{
			return ((ZipEntry)a).CryptoCheckValue;
		}

		/// <summary>
		/// Fills every byte of the given array in place; a zero-length array is left as is.
		/// </summary>
		internal static void FillRandomBytes(object a, object b)
		{
			((Random)a).NextBytes((byte[])b);
		}
	}
}

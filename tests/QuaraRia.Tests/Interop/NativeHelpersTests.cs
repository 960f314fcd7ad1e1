// Tests of NativeHelpers in the interop assembly: one per job group with behaviour.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace QuaraRia.Tests
{
	/// <summary>
	/// The class is unsafe because the helpers take raw pointers to native layouts. Most helpers
	/// take a leading pointer the tests pass as null, and none of the results checked here depend
	/// on it.
	/// </summary>
	public unsafe class NativeHelpersTests
	{
		// The C runtime that NativeHelpers reads and writes through (App.config maps ucrtbase to libc off Windows).
		[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		private static extern _iobuf* fopen(string name, string mode);

		/// <summary>
		/// rewind moves the file position back to the start, so the byte just written can be read
		/// again.
		/// </summary>
		[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
		private static extern void rewind(_iobuf* file);

		[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
		private static extern int fclose(_iobuf* file);

		[Fact]
		public void JsonCharacterClassesAndHexDigitValues()
		{
			// All 256 byte values are checked against each character class.
			for (int b = 0; b < 256; b++)
			{
				// Bytes from 0x80 upward become negative sbytes. The same value read as a char
				// falls outside every class, so each helper must reject negative input.
				sbyte c = unchecked((sbyte)b);
				char ch = (char)b;
				Assert.Equal(" \t\n\r".IndexOf(ch) >= 0, NativeHelpers.IsJsonWhitespace(null, c));
				Assert.Equal(ch >= '0' && ch <= '9', NativeHelpers.IsDigit(null, c));
				Assert.Equal(ch >= '1' && ch <= '9', NativeHelpers.IsNonZeroDigit(null, c));
				Assert.Equal(ch == '+' || ch == '-', NativeHelpers.IsSignChar(null, c));
				Assert.Equal(ch == 'e' || ch == 'E', NativeHelpers.IsExponentMarker(null, c));
				// Non-hex characters must give -1; for example 'b' parses as 11 and 'g' gives -1.
				Assert.Equal(Uri.IsHexDigit(ch) ? Convert.ToInt32(ch.ToString(), 16) : -1, NativeHelpers.HexDigitValue(null, c));
			}
			Assert.Equal(15, NativeHelpers.HexDigitValue(null, (sbyte)'F'));
			Assert.Equal(11, NativeHelpers.HexDigitValue(null, (sbyte)'b'));
			// 0xB0 is -80 as an sbyte, and it maps to -1 rather than to a digit value.
			Assert.Equal(-1, NativeHelpers.HexDigitValue(null, unchecked((sbyte)0xB0)));
			Assert.True(NativeHelpers.IsQuoteChar(null, (sbyte)'"'));
			Assert.False(NativeHelpers.IsMinusSign(null, (sbyte)'+'));
		}

		[Fact]
		public void Utf8ContinuationHelpers()
		{
			// 0xA9 has top bits 10, a continuation byte; 0xC3 has top bits 11, a lead byte.
			Assert.True(NativeHelpers.IsUtf8ContinuationByte(null, 0xA9));
			Assert.False(NativeHelpers.IsUtf8ContinuationByte(null, 0xC3));
			// The low six bits of 0xE9 are 0x29; OR-ing 0x80 gives 0xA9.
			Assert.Equal(unchecked((sbyte)0xA9), NativeHelpers.EncodeUtf8Continuation(null, 0xE9));
			// Only the low six bits count: 0x1FFFF keeps 0x3F, which gives 0xBF.
			Assert.Equal(unchecked((sbyte)0xBF), NativeHelpers.EncodeUtf8Continuation(null, 0x1FFFF));
			// A lead byte such as -61 (0xC3) is returned unchanged.
			Assert.Equal(-61, NativeHelpers.CopyUtf8Char(null, -61));
		}

		[Fact]
		public void WriteUngetAndReadByteOnFile()
		{
			string path = Path.GetTempFileName();
			// "w+b" opens the file for both writing and reading in binary mode.
			_iobuf* file = fopen(path, "w+b");
			Assert.True(file != null);
			try
			{
				// 0xFF is -1 as an sbyte, the same value as C's EOF. The round trip below shows a
				// real 0xFF byte is read as data, not as end of file.
				Assert.True(NativeHelpers.TryWriteByte(unchecked((sbyte)0xFF), file));
				rewind(file);
				sbyte b = 0;
				Assert.True(NativeHelpers.TryReadByte(&b, file));
				Assert.Equal(unchecked((sbyte)0xFF), b);
				// Pushing the byte back makes the next read return it again.
				Assert.True(NativeHelpers.TryUngetByte(&b, file));
				b = 0;
				Assert.True(NativeHelpers.TryReadByte(&b, file));
				Assert.Equal(unchecked((sbyte)0xFF), b);
				// b is set to 5 first, to show that a failed read at end of file leaves the output
				// untouched.
				b = 5;
				Assert.False(NativeHelpers.TryReadByte(&b, file));
				Assert.Equal(5, b);
			}
			finally
			{
				// finally closes and deletes the temporary file even when an assertion fails.
				fclose(file);
				File.Delete(path);
			}
		}

		[Fact]
		public void OptionalStorageEngagedAndEmpty()
		{
			// A zeroed optional has m_initialized 0, which counts as empty.
			boost.optional_double d = default;
			Assert.False(NativeHelpers.HasValueOptionalDouble(&d));
			Assert.True(NativeHelpers.HasNoValueOptionalDouble(&d));
			// Setting the flag and storage by hand is enough to make it engaged; the value pointer
			// then reads 2.5.
			d._Base.m_initialized = 1;
			d._Base.m_storage = 2.5;
			Assert.True(NativeHelpers.HasValueOptionalDouble(&d));
			Assert.False(NativeHelpers.HasNoValueOptionalDouble(&d));
			Assert.Equal(2.5, *NativeHelpers.GetOptionalDoubleValuePointer(&d));

			boost.optional_int i = default;
			i._Base.m_initialized = 1;
			i._Base.m_storage = 7;
			Assert.True(NativeHelpers.HasValueOptionalInt(&i));
			Assert.Equal(7, *NativeHelpers.GetOptionalIntValuePointer(&i));
			boost.optional_bool f = default;
			Assert.True(NativeHelpers.HasNoValueOptionalBool(&f));
			// Any nonzero flag, 2 here, counts as engaged.
			f._Base.m_initialized = 2;
			f._Base.m_storage = true;
			Assert.True(NativeHelpers.HasValueOptionalBool(&f));
			Assert.True(*NativeHelpers.GetOptionalBoolValuePointer(&f));

			boost.optional_string s = default;
			Assert.True(NativeHelpers.HasNoValueOptionalString(&s));
			// Releasing an empty optional string leaves it empty.
			NativeHelpers.ReleaseOptionalString(&s);
			Assert.Equal(0, s._Base.m_initialized);
			// The null-terminated text has 30 characters. That is more than the 15-character
			// inline buffer, so the constructed string lives in a heap block.
			fixed (byte* text = Encoding.ASCII.GetBytes("an engaged string, on the heap\0"))
				NativeHelpers.ConstructStringFromChar(NativeHelpers.GetOptionalStringValuePointer(&s), (sbyte*)text);
			// The flag is set only after the storage holds a constructed string.
			s._Base.m_initialized = 1;
			Assert.True(NativeHelpers.HasValueOptionalString(&s));
			NativeHelpers.ReleaseOptionalString(&s);
			Assert.True(NativeHelpers.HasNoValueOptionalString(&s));
			// After release, the storage is reset to an empty string: size 0 and the inline
			// capacity of 15.
			Assert.Equal(0ul, NativeHelpers.GetOptionalStringValuePointer(&s)->_Mysize);
			Assert.Equal(15ul, NativeHelpers.GetOptionalStringValuePointer(&s)->_Myres);
		}

		[Fact]
		public void ErrorInfoSharingAndReleaseCounts()
		{
			// The container comes from a raw block, so count_ has to be zeroed by hand before any
			// holder refers to it.
			var c = (boost.exception_detail.error_info_container*)NativeHelpers.AllocateBlock((ulong)sizeof(boost.exception_detail.error_info_container));
			c->count_ = 0;
			boost.exception_detail.refcount_ptr h1 = default, h2 = default;
			NativeHelpers.SetErrorInfoHolder(&h1, c);
			Assert.Equal(1, c->count_);
			// Assignment shares the pointer, raises the count to 2 and returns its destination.
			Assert.True(NativeHelpers.AssignErrorInfo(&h2, &h1) == &h2);
			Assert.True(h2.px_ == c);
			Assert.Equal(2, c->count_);
			NativeHelpers.ReleaseErrorInfoHolder(&h2);
			Assert.Equal(1, c->count_);
			// Clearing only nulls the pointer; the count stays at 1.
			NativeHelpers.ClearErrorInfoHolder(&h2);
			Assert.True(h2.px_ == null);
			Assert.Equal(1, c->count_);
			NativeHelpers.ReleaseErrorInfoHolder(&h1);
			Assert.True(h1.px_ == null);
			// A second release runs on a holder whose pointer is already null.
			NativeHelpers.ReleaseErrorInfoHolder(&h1);
		}

		[Fact]
		public void StrideAllocationFreeAndOverflow()
		{
			// The byte-size helpers assume these struct sizes, so a layout change must fail here
			// first.
			Assert.Equal(184, sizeof(global::HoleStepInfo));
			Assert.Equal(144, sizeof(global::HoleStepFace));
			Assert.Equal(312, sizeof(global::EdgeInfo));
			Assert.Equal(72, sizeof(global::TpOpGeometry));
			Assert.Equal(24, sizeof(global::NativeLinkRecord));
			Assert.Equal(16, sizeof(std.ik));
			Assert.Equal(40, sizeof(nlohmann.json_abi_v3_11_2.ih));
			// The sizes work out as 3 × 184 = 552, 4 × 144 = 576 and 2 × 72 = 144.
			Assert.Equal(552ul, NativeHelpers.SizeOf184ByteElements(3));
			Assert.Equal(576ul, NativeHelpers.SizeOf144ByteElements(4));
			Assert.Equal(144ul, NativeHelpers.SizeOf72ByteElements(2));
			// The largest count whose product fits in a ulong returns that exact product.
			Assert.Equal(ulong.MaxValue / 184 * 184, NativeHelpers.SizeOf184ByteElements(ulong.MaxValue / 184));
			// One more element throws OverflowException instead of wrapping around to a small
			// size.
			Assert.Throws<OverflowException>(() => NativeHelpers.SizeOf184ByteElements(ulong.MaxValue / 184 + 1));
			// The allocators check their counts the same way.
			Assert.Throws<OverflowException>(() => { NativeHelpers.AllocateHoleStepFace(null, ulong.MaxValue / 144 + 1); });
			Assert.Throws<OverflowException>(() => { NativeHelpers.AllocateTpOpGeometry(null, ulong.MaxValue / 72 + 1); });

			global::HoleStepInfo* steps = NativeHelpers.AllocateHoleStepInfo(null, 3);
			Assert.True(steps != null);
			((byte*)steps)[551] = 1;
			NativeHelpers.DeallocateHoleStepInfo(null, steps, 3);
			// A zero count allocates nothing and returns null.
			Assert.True(NativeHelpers.AllocateHoleStepFace(null, 0) == null);
			global::TpOpGeometry* geometry = NativeHelpers.AllocateTpOpGeometry(null, 2);
			geometry[1].StepBtm_Z = 1;
			// FreeBlock takes the byte size, 2 × 72 = 144.
			NativeHelpers.FreeBlock(geometry, 144);
		}

		[Fact]
		public void AppendAndReleaseContainers()
		{
			// A zeroed vector is empty, and each AssignInt call appends one value.
			std.vector_int faces = default;
			int[] values = { 7, 8, 9 };
			fixed (int* v = values)
				for (int k = 0; k < 3; k++) NativeHelpers.AssignInt(&faces, v + k);
			// Pointer subtraction counts elements, so 3 means 7, 8 and 9 were all appended.
			Assert.Equal(3, faces._Mypair._Mylast - faces._Mypair._Myfirst);
			Assert.Equal(9, faces._Mypair._Myfirst[2]);

			global::TpOpGeometry g = default;
			g.FaceList = faces;
			g.StepTop_Z = 1.5;
			global::std.vector_TpOpGeometry list = default;
			// Appending g twice copies it into the list each time.
			NativeHelpers.AssignGeometryOp(&list, &g);
			NativeHelpers.AssignGeometryOp(&list, &g);
			global::TpOpGeometry* copy = list._Mypair._Myfirst + 1;
			Assert.True(list._Mypair._Mylast == copy + 1);
			// The copy's face list has its own buffer, so it is a deep copy rather than shared.
			Assert.True(copy->FaceList._Mypair._Myfirst != faces._Mypair._Myfirst);
			Assert.Equal(8, copy->FaceList._Mypair._Myfirst[1]);
			Assert.Equal(1.5, copy->StepTop_Z);
			// Releasing the list nulls its pointers.
			NativeHelpers.ReleaseTpOpGeometryVector(&list);
			Assert.True(list._Mypair._Myfirst == null && list._Mypair._Mylast == null);
			// The faces vector still owns its buffer and is released separately; g shares that
			// buffer and is not released.
			NativeHelpers.ReleaseIntVector(&faces);
			Assert.True(faces._Mypair._Myfirst == null && faces._Mypair._Myend == null);
		}

		[Fact]
		public void StringConstructionShortAndLong()
		{
			// s starts uninitialised, and ConstructStringFromChar writes every field.
			std.@string s;
			fixed (byte* text = Encoding.ASCII.GetBytes("abc\0"))
				NativeHelpers.ConstructStringFromChar(&s, (sbyte*)text);
			// "abc" fits the 15-character inline buffer _Buf.
			Assert.Equal(3ul, s._Mysize);
			Assert.Equal(15ul, s._Myres);
			Assert.Equal("abc", new string(s._Buf));
			NativeHelpers.ReleaseString(&s);

			// At 28 characters the text exceeds 15, so it goes to an allocated _Ptr. The call
			// returns its destination.
			fixed (byte* text = Encoding.ASCII.GetBytes("a string longer than fifteen\0"))
				Assert.True(NativeHelpers.ConstructStringFromChar(&s, (sbyte*)text) == &s);
			Assert.Equal(28ul, s._Mysize);
			Assert.True(s._Ptr != s._Buf);
			Assert.Equal("a string longer than fifteen", new string(s._Ptr));
			NativeHelpers.ReleaseString(&s);
			Assert.Equal(0ul, s._Mysize);

			std.wstring w;
			fixed (char* text = "seven77")
				NativeHelpers.ConstructWstringFromChar(&w, text);
			// A wide string's inline capacity is 7 characters, so "seven77" still fits in _Buf.
			Assert.Equal(7ul, w._Myres);
			Assert.Equal("seven77", new string(w._Buf));
			// Eight characters exceed that capacity, so this string moves to the heap.
			fixed (char* text = "eight888")
				NativeHelpers.ConstructWstringFromChar(&w, text);
			Assert.Equal(8ul, w._Mysize);
			Assert.Equal("eight888", new string(w._Ptr));
			// The heap block holds 8 characters plus a terminator, 9 × 2 = 18 bytes.
			NativeHelpers.FreeBlock(w._Ptr, 18);

			int eof = -1, a = 65;
			// EOF (-1) maps to 0, and any other value is returned as it is.
			Assert.Equal(0, NativeHelpers.GetMetaValue(&eof));
			Assert.Equal(65, NativeHelpers.GetMetaValue(&a));
		}

		[Fact]
		public void CodecvtQueries()
		{
			sbyte* range = stackalloc sbyte[4];
			sbyte* mid = null;
			// The result is the shorter of the range length and the limit: 4 against 10 gives 4,
			// and 4 against 2 gives 2.
			Assert.Equal(4, NativeHelpers.ConvertMbRange(null, null, range, range + 4, 10));
			Assert.Equal(2, NativeHelpers.ConvertMbRange(null, null, range, range + 4, 2));
			// 3 is codecvt_base::noconv in the C++ standard library, and mid is left at the start
			// of the range.
			Assert.Equal(3, NativeHelpers.SetMbMidPointer(null, null, range, range + 4, &mid));
			Assert.True(mid == range);
			Assert.Equal(0, NativeHelpers.GetZeroSize(null));
			Assert.Equal(6, NativeHelpers.GetFixedSixValue(null));
			Assert.False(NativeHelpers.AlwaysFalseState(null));
		}

		[Fact]
		public void JsonArrayTag()
		{
			nlohmann.json_abi_v3_11_2.basic_json json = default;
			// In nlohmann::json's value_t, 2 is array and 1 is object.
			json.m_type = 2;
			Assert.True(NativeHelpers.HasTagTwo(&json));
			json.m_type = 1;
			Assert.False(NativeHelpers.HasTagTwo(&json));
		}
	}
}

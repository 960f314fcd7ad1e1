// Tests of Module1 in the interop assembly: one per job group with behaviour.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace QuaraRia.Tests
{
	public unsafe class Module1Tests
	{
		// The C runtime that Module1 reads and writes through (App.config maps ucrtbase to libc off Windows).
		[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		private static extern _iobuf* fopen(string name, string mode);

		[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
		private static extern void rewind(_iobuf* file);

		[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
		private static extern int fclose(_iobuf* file);

		[Fact]
		public void JsonCharacterClassesAndHexDigitValues()
		{
			for (int b = 0; b < 256; b++)
			{
				sbyte c = unchecked((sbyte)b);
				char ch = (char)b;
				Assert.Equal(" \t\n\r".IndexOf(ch) >= 0, Module1.IsJsonWhitespace(null, c));
				Assert.Equal(ch >= '0' && ch <= '9', Module1.IsDigit(null, c));
				Assert.Equal(ch >= '1' && ch <= '9', Module1.IsNonZeroDigit(null, c));
				Assert.Equal(ch == '+' || ch == '-', Module1.IsSignChar(null, c));
				Assert.Equal(ch == 'e' || ch == 'E', Module1.IsExponentMarker(null, c));
				Assert.Equal(Uri.IsHexDigit(ch) ? Convert.ToInt32(ch.ToString(), 16) : -1, Module1.HexDigitValue(null, c));
			}
			Assert.Equal(15, Module1.HexDigitValue(null, (sbyte)'F'));
			Assert.Equal(11, Module1.HexDigitValue(null, (sbyte)'b'));
			Assert.Equal(-1, Module1.HexDigitValue(null, unchecked((sbyte)0xB0)));
			Assert.True(Module1.IsQuoteChar(null, (sbyte)'"'));
			Assert.False(Module1.IsMinusSign(null, (sbyte)'+'));
		}

		[Fact]
		public void Utf8ContinuationHelpers()
		{
			Assert.True(Module1.IsUtf8ContinuationByte(null, 0xA9));
			Assert.False(Module1.IsUtf8ContinuationByte(null, 0xC3));
			Assert.Equal(unchecked((sbyte)0xA9), Module1.EncodeUtf8Continuation(null, 0xE9));
			Assert.Equal(unchecked((sbyte)0xBF), Module1.EncodeUtf8Continuation(null, 0x1FFFF));
			Assert.Equal(-61, Module1.CopyUtf8Char(null, -61));
		}

		[Fact]
		public void WriteUngetAndReadByteOnFile()
		{
			string path = Path.GetTempFileName();
			_iobuf* file = fopen(path, "w+b");
			Assert.True(file != null);
			try
			{
				Assert.True(Module1.TryWriteByte(unchecked((sbyte)0xFF), file));
				rewind(file);
				sbyte b = 0;
				Assert.True(Module1.TryReadByte(&b, file));
				Assert.Equal(unchecked((sbyte)0xFF), b);
				Assert.True(Module1.TryUngetByte(&b, file));
				b = 0;
				Assert.True(Module1.TryReadByte(&b, file));
				Assert.Equal(unchecked((sbyte)0xFF), b);
				b = 5;
				Assert.False(Module1.TryReadByte(&b, file));
				Assert.Equal(5, b);
			}
			finally
			{
				fclose(file);
				File.Delete(path);
			}
		}

		[Fact]
		public void OptionalStorageEngagedAndEmpty()
		{
			boost.ga d = default;
			Assert.False(Module1.HasValueGa(&d));
			Assert.True(Module1.HasNoValueGa(&d));
			d._Base.m_initialized = 1;
			d._Base.m_storage = 2.5;
			Assert.True(Module1.HasValueGa(&d));
			Assert.False(Module1.HasNoValueGa(&d));
			Assert.Equal(2.5, *Module1.GetGaValuePointer(&d));

			boost.gb i = default;
			i._Base.m_initialized = 1;
			i._Base.m_storage = 7;
			Assert.True(Module1.HasValueGb(&i));
			Assert.Equal(7, *Module1.GetGbValuePointer(&i));
			boost.gc f = default;
			Assert.True(Module1.HasNoValueGc(&f));
			f._Base.m_initialized = 2;
			f._Base.m_storage = true;
			Assert.True(Module1.HasValueGc(&f));
			Assert.True(*Module1.GetGcValuePointer(&f));

			boost.fz s = default;
			Assert.True(Module1.HasNoValueFz(&s));
			Module1.ReleaseFzOptional(&s);
			Assert.Equal(0, s._Base.m_initialized);
			fixed (byte* text = Encoding.ASCII.GetBytes("an engaged string, on the heap\0"))
				Module1.ConstructFsFromChar(Module1.GetFzValuePointer(&s), (sbyte*)text);
			s._Base.m_initialized = 1;
			Assert.True(Module1.HasValueFz(&s));
			Module1.ReleaseFzOptional(&s);
			Assert.True(Module1.HasNoValueFz(&s));
			Assert.Equal(0ul, Module1.GetFzValuePointer(&s)->_Mysize);
			Assert.Equal(15ul, Module1.GetFzValuePointer(&s)->_Myres);
		}

		[Fact]
		public void ErrorInfoSharingAndReleaseCounts()
		{
			var c = (boost.exception_detail.error_info_container*)Module1.AllocateBlock((ulong)sizeof(boost.exception_detail.error_info_container));
			c->count_ = 0;
			boost.exception_detail.hd h1 = default, h2 = default;
			Module1.SetErrorInfoHolder(&h1, c);
			Assert.Equal(1, c->count_);
			Assert.True(Module1.AssignErrorInfo(&h2, &h1) == &h2);
			Assert.True(h2.px_ == c);
			Assert.Equal(2, c->count_);
			Module1.ReleaseErrorInfoHolder(&h2);
			Assert.Equal(1, c->count_);
			Module1.ClearErrorInfoHolder(&h2);
			Assert.True(h2.px_ == null);
			Assert.Equal(1, c->count_);
			Module1.ReleaseErrorInfoHolder(&h1);
			Assert.True(h1.px_ == null);
			Module1.ReleaseErrorInfoHolder(&h1);
		}

		[Fact]
		public void StrideAllocationFreeAndOverflow()
		{
			Assert.Equal(184, sizeof(global::HoleStepInfo));
			Assert.Equal(144, sizeof(global::HoleStepFace));
			Assert.Equal(312, sizeof(global::EdgeInfo));
			Assert.Equal(72, sizeof(global::TpOpGeometry));
			Assert.Equal(24, sizeof(global::NativeLinkRecord));
			Assert.Equal(16, sizeof(std.ik));
			Assert.Equal(40, sizeof(nlohmann.json_abi_v3_11_2.ih));
			Assert.Equal(552ul, Module1.MaxElementsFor184Bytes(3));
			Assert.Equal(576ul, Module1.MaxElementsFor144Bytes(4));
			Assert.Equal(144ul, Module1.MaxElementsFor72Bytes(2));
			Assert.Equal(ulong.MaxValue / 184 * 184, Module1.MaxElementsFor184Bytes(ulong.MaxValue / 184));
			Assert.Throws<OverflowException>(() => Module1.MaxElementsFor184Bytes(ulong.MaxValue / 184 + 1));
			Assert.Throws<OverflowException>(() => { Module1.AllocateHoleStepFace(null, ulong.MaxValue / 144 + 1); });
			Assert.Throws<OverflowException>(() => { Module1.AllocateTpOpGeometry(null, ulong.MaxValue / 72 + 1); });

			global::HoleStepInfo* steps = Module1.AllocateHoleStepInfo(null, 3);
			Assert.True(steps != null);
			((byte*)steps)[551] = 1;
			Module1.DeallocateHoleStepInfo(null, steps, 3);
			Assert.True(Module1.AllocateHoleStepFace(null, 0) == null);
			global::TpOpGeometry* geometry = Module1.AllocateTpOpGeometry(null, 2);
			geometry[1].StepBtm_Z = 1;
			Module1.FreeBlock(geometry, 144);
		}

		[Fact]
		public void AppendAndReleaseContainers()
		{
			std.he faces = default;
			int[] values = { 7, 8, 9 };
			fixed (int* v = values)
				for (int k = 0; k < 3; k++) Module1.AssignHeFromInt(&faces, v + k);
			Assert.Equal(3, faces._Mypair._Mylast - faces._Mypair._Myfirst);
			Assert.Equal(9, faces._Mypair._Myfirst[2]);

			global::TpOpGeometry g = default;
			g.FaceList = faces;
			g.StepTop_Z = 1.5;
			global::NativeFlagRecord list = default;
			Module1.AssignGeometryOp(&list, &g);
			Module1.AssignGeometryOp(&list, &g);
			global::TpOpGeometry* copy = list._Mypair._Myfirst + 1;
			Assert.True(list._Mypair._Mylast == copy + 1);
			Assert.True(copy->FaceList._Mypair._Myfirst != faces._Mypair._Myfirst);
			Assert.Equal(8, copy->FaceList._Mypair._Myfirst[1]);
			Assert.Equal(1.5, copy->StepTop_Z);
			Module1.ReleaseGx(&list);
			Assert.True(list._Mypair._Myfirst == null && list._Mypair._Mylast == null);
			Module1.ReleaseHe(&faces);
			Assert.True(faces._Mypair._Myfirst == null && faces._Mypair._Myend == null);
		}

		[Fact]
		public void StringConstructionShortAndLong()
		{
			std.fs s;
			fixed (byte* text = Encoding.ASCII.GetBytes("abc\0"))
				Module1.ConstructFsFromChar(&s, (sbyte*)text);
			Assert.Equal(3ul, s._Mysize);
			Assert.Equal(15ul, s._Myres);
			Assert.Equal("abc", new string(s._Buf));
			Module1.ReleaseStdFs(&s);

			fixed (byte* text = Encoding.ASCII.GetBytes("a string longer than fifteen\0"))
				Assert.True(Module1.ConstructFsFromChar(&s, (sbyte*)text) == &s);
			Assert.Equal(28ul, s._Mysize);
			Assert.True(s._Ptr != s._Buf);
			Assert.Equal("a string longer than fifteen", new string(s._Ptr));
			Module1.ReleaseStdFs(&s);
			Assert.Equal(0ul, s._Mysize);

			std.fg w;
			fixed (char* text = "seven77")
				Module1.ConstructFgFromChar(&w, text);
			Assert.Equal(7ul, w._Myres);
			Assert.Equal("seven77", new string(w._Buf));
			fixed (char* text = "eight888")
				Module1.ConstructFgFromChar(&w, text);
			Assert.Equal(8ul, w._Mysize);
			Assert.Equal("eight888", new string(w._Ptr));
			Module1.FreeBlock(w._Ptr, 18);

			int eof = -1, a = 65;
			Assert.Equal(0, Module1.GetMetaValue(&eof));
			Assert.Equal(65, Module1.GetMetaValue(&a));
		}

		[Fact]
		public void CodecvtQueries()
		{
			sbyte* range = stackalloc sbyte[4];
			sbyte* mid = null;
			Assert.Equal(4, Module1.ConvertMbRange(null, null, range, range + 4, 10));
			Assert.Equal(2, Module1.ConvertMbRange(null, null, range, range + 4, 2));
			Assert.Equal(3, Module1.SetMbMidPointer(null, null, range, range + 4, &mid));
			Assert.True(mid == range);
			Assert.Equal(0, Module1.GetZeroSize(null));
			Assert.Equal(6, Module1.GetFixedSixValue(null));
			Assert.False(Module1.AlwaysFalseState(null));
		}

		[Fact]
		public void JsonArrayTag()
		{
			nlohmann.json_abi_v3_11_2.fv json = default;
			json.m_type = 2;
			Assert.True(Module1.HasTagTwo(&json));
			json.m_type = 1;
			Assert.False(Module1.HasTagTwo(&json));
		}
	}
}

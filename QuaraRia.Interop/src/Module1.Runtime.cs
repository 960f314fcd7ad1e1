// The rest of partial class Module1: the C runtime's byte I/O and the helpers Module1.cs calls
// (blocks, strings, optional storage, error-info references, vector-shaped containers).
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	// The C runtime; the assembly's .dll.config maps ucrtbase to libc off Windows (Mono).
	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe int fgetc(_iobuf* _Stream);

	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe int fputc(int _Character, _iobuf* _Stream);

	[DllImport("ucrtbase", CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe int ungetc(int _Character, _iobuf* _Stream);

	// char_traits eof().
	internal static int GetNegativeOne() => -1;

	// Layers with no data and trivial destructors.
	internal static unsafe void ReleaseHfLayer(std.hf* layer) { }

	internal static unsafe void ReleaseFileParserError(boost.property_tree.file_parser_error* error) { }

	internal static unsafe std.gh* GetIteratorValue(boost.property_tree.fw.iterator* iterator) => iterator->_Base.m_iterator;

	// Identities and same-address casts.
	internal static unsafe std.gh* GetGhPointer(std.gh* value) => value;

	internal static unsafe sbyte* GetSbytePointer(sbyte* value) => value;

	internal static unsafe int* PassIntPointer(int* value) => value;

	internal static ulong PassLength(ulong length) => length;

	internal static unsafe std.hp* AsHpPointer(std.iq* pair) => (std.hp*)pair;

	internal static unsafe std.ia* AsIaPointer(std.jd* pair) => (std.ia*)pair;

	internal static unsafe std.hy* CastToHyPointer(std.ja* pair) => (std.hy*)pair;

	// Optional storage: the value follows the flag byte; no flag check.
	internal static unsafe double* GetHjValuePointer(boost.optional_detail.hj* optional) => &optional->m_storage;

	internal static unsafe int* GetHkValuePointer(boost.optional_detail.hk* optional) => &optional->m_storage;

	internal static unsafe bool* GetHlValuePointer(boost.optional_detail.hl* optional) => &optional->m_storage;

	internal static unsafe std.fs* GetGfValuePointer(boost.optional_detail.gf* optional) => ToStringPointer(&optional->m_storage);

	internal static unsafe std.fs* ToStringPointer(boost.optional_detail.il* storage) => &storage->_Value;

	internal static unsafe void DestroyOptionalGfValue(boost.optional_detail.gf* optional)
	{
		ReleaseStdFs(GetGfValuePointer(optional));
		optional->m_initialized = 0;
	}

	// Blocks: none for 0 bytes; the byte count is not needed to free.
	internal static unsafe void* AllocateBlock(ulong bytes) => bytes == 0 ? null : (void*)Marshal.AllocHGlobal((IntPtr)(long)bytes);

	internal static unsafe void FreeBlock(void* block, ulong bytes) => Marshal.FreeHGlobal((IntPtr)block);

	// Byte counts of count elements; they throw when the product overflows, as the C++ library does.
	internal static ulong MaxElementsFor184Bytes(ulong count) => SizeOfElements(count, 184);

	internal static ulong MaxElementsFor144Bytes(ulong count) => SizeOfElements(count, 144);

	internal static ulong MaxElementsFor72Bytes(ulong count) => SizeOfElements(count, 72);

	// An explicit test: Mono's checked ulong multiply misses some overflows.
	private static ulong SizeOfElements(ulong count, ulong size) => count > ulong.MaxValue / size ? throw new OverflowException() : count * size;

	// Strings.
	internal static unsafe ulong GetStringLength(sbyte* text)
	{
		ulong length = 0;
		while (text[length] != 0) length++;
		return length;
	}

	internal static unsafe ulong GetWideStringLength(char* text)
	{
		ulong length = 0;
		while (text[length] != 0) length++;
		return length;
	}

	internal static unsafe std.fs* ConstructFsFromPtr(std.fs* target, sbyte* _Ptr, ulong _Count) => (std.fs*)ConstructString(target, _Ptr, _Count, 1);

	internal static unsafe std.fg* ConstructFgFromPtr(std.fg* target, char* _Ptr, ulong _Count) => (std.fg*)ConstructString(target, _Ptr, _Count, 2);

	// Copies count units of unit bytes inline when they fit in 16 bytes with the NUL, else into a block.
	private static unsafe void* ConstructString(void* target, void* source, ulong count, ulong unit)
	{
		std.fs* s = (std.fs*)target;
		s->_Mysize = count;
		s->_Myres = 16 / unit - 1;
		byte* data = (byte*)s->_Buf;
		if (count > s->_Myres)
		{
			s->_Myres = count;
			data = (byte*)(s->_Ptr = (sbyte*)AllocateBlock((count + 1) * unit));
		}
		Buffer.MemoryCopy(source, data, count * unit, count * unit);
		for (ulong i = 0; i < unit; i++) data[count * unit + i] = 0;
		return target;
	}

	// Frees a heap buffer and leaves the string empty.
	internal static unsafe void ReleaseStdFs(std.fs* value)
	{
		if (value->_Myres > 15) FreeBlock(value->_Ptr, value->_Myres + 1);
		value->_Mysize = 0;
		value->_Myres = 15;
		value->_Buf[0] = 0;
	}

	// Sentinel: a self-link.
	internal static unsafe void InitSentinel(std.ez* head) => head->_Myhead = (std.ie*)head;

	internal static unsafe std.ie* GetSentinelPointer(std.ez* head) => head->_Myhead;

	// Error-info references: the last release frees the container and nulls the holder.
	internal static unsafe void ReleaseErrorInfoContainer(boost.exception_detail.hd* holder)
	{
		if (holder->px_ != null && --holder->px_->count_ == 0)
		{
			FreeBlock(holder->px_, (ulong)sizeof(boost.exception_detail.error_info_container));
			holder->px_ = null;
		}
	}

	internal static unsafe void AddErrorInfoContainerRef(boost.exception_detail.hd* holder)
	{
		if (holder->px_ != null) holder->px_->count_++;
	}

	// Codecvt length without conversion: the smaller of count and the range.
	internal static unsafe int ConvertMbRangeCore(std.gd* facet, _Mbstatet* _State, sbyte* _First1, sbyte* _Last1, ulong _Count)
		=> (int)Math.Min(_Count, (ulong)(_Last1 - _First1));

	// Appending to vectors: a bytewise copy of the element.
	internal static unsafe void AssignHeValue(std.he* target, int* _Val) => Append(target, _Val, sizeof(int));

	internal static unsafe void AssignToolSearchValue(std.fx* target, OpToolSearch* _Val) => Append(target, _Val, (ulong)sizeof(OpToolSearch));

	internal static unsafe void AssignToolAssignValue(std.gy* target, OpToolAssign* _Val) => Append(target, _Val, (ulong)sizeof(OpToolAssign));

	internal static unsafe void AssignOperationAssignValue(NativeOffsetRecord* target, TpOperationAssign* _Val) => Append(target, _Val, (ulong)sizeof(TpOperationAssign));

	// The copy gets its own face list.
	internal static unsafe void AssignGeometryOpValue(NativeFlagRecord* target, TpOpGeometry* _Val)
	{
		TpOpGeometry* copy = (TpOpGeometry*)Append(target, _Val, (ulong)sizeof(TpOpGeometry));
		std.jd faces = copy->FaceList._Mypair;
		copy->FaceList = default(std.he);
		for (int* face = faces._Myfirst; face < faces._Mylast; face++) AssignHeValue(&copy->FaceList, face);
	}

	// Releasing vectors; only TpOpGeometry has a known element destructor.
	internal static unsafe void ReleaseGxStorage(NativeFlagRecord* container)
	{
		for (TpOpGeometry* g = container->_Mypair._Myfirst; g < container->_Mypair._Mylast; g++) ReleaseHeGeometry(g);
		ReleaseVector(container);
	}

	internal static unsafe void ReleaseHeStorage(std.he* container) => ReleaseVector(container);

	internal static unsafe void ReleaseGjStorage(std.gj* container) => ReleaseVector(container);

	internal static unsafe void ReleaseGkStorage(std.gk* container) => ReleaseVector(container);

	internal static unsafe void ReleaseGlStorage(std.gl* container) => ReleaseVector(container);

	internal static unsafe void ReleaseGyStorage(std.gy* container) => ReleaseVector(container);

	internal static unsafe void ReleaseGzStorage(NativeTokenRecord* container) => ReleaseVector(container);

	// A vector is first, last and end pointers. When full it grows by half (at least one element);
	// the element is copied before the old block is freed. Returns the new element.
	private static unsafe byte* Append(void* vector, void* element, ulong stride)
	{
		byte** v = (byte**)vector;
		byte* old = null;
		ulong count = 0;
		if (v[1] == v[2])
		{
			count = (ulong)(v[2] - v[0]) / stride;
			ulong grown = count + Math.Max(count / 2, 1);
			old = v[0];
			v[0] = (byte*)AllocateBlock(SizeOfElements(grown, stride));
			Buffer.MemoryCopy(old, v[0], count * stride, count * stride);
			v[1] = v[0] + count * stride;
			v[2] = v[0] + grown * stride;
		}
		byte* added = v[1];
		Buffer.MemoryCopy(element, added, stride, stride);
		v[1] += stride;
		FreeBlock(old, count * stride);
		return added;
	}

	private static unsafe void ReleaseVector(void* vector)
	{
		byte** v = (byte**)vector;
		FreeBlock(v[0], (ulong)(v[2] - v[0]));
		v[0] = v[1] = v[2] = null;
	}
}

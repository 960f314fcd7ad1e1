// The rest of partial class NativeHelpers: the C runtime's byte I/O and the helpers NativeHelpers.cs calls
// (blocks, strings, optional storage, error-info references, vector-shaped containers).
using System;
using System.Runtime.InteropServices;

internal partial class NativeHelpers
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

	internal static unsafe std.ptree_value* GetIteratorValue(boost.property_tree.basic_ptree.iterator* iterator) => iterator->_Base.m_iterator;

	// Identities and same-address casts.
	internal static unsafe std.ptree_value* GetPtreeValuePointer(std.ptree_value* value) => value;

	internal static unsafe sbyte* GetSbytePointer(sbyte* value) => value;

	internal static unsafe int* PassIntPointer(int* value) => value;

	internal static ulong PassLength(ulong length) => length;

	internal static unsafe std.allocator_EdgeInfo* AsEdgeInfoAllocatorPointer(std.vector_val_EdgeInfo* pair) => (std.allocator_EdgeInfo*)pair;

	internal static unsafe std.allocator_int* AsIntAllocatorPointer(std.vector_val_int* pair) => (std.allocator_int*)pair;

	internal static unsafe std.allocator_void* CastToVoidAllocatorPointer(std.vector_val_void* pair) => (std.allocator_void*)pair;

	// Optional storage: the value follows the flag byte; no flag check.
	internal static unsafe double* GetOptionalBaseDoubleValuePointer(boost.optional_detail.optional_base_double* optional) => &optional->m_storage;

	internal static unsafe int* GetOptionalBaseIntValuePointer(boost.optional_detail.optional_base_int* optional) => &optional->m_storage;

	internal static unsafe bool* GetOptionalBaseBoolValuePointer(boost.optional_detail.optional_base_bool* optional) => &optional->m_storage;

	internal static unsafe std.@string* GetOptionalBaseStringValuePointer(boost.optional_detail.optional_base_string* optional) => ToStringPointer(&optional->m_storage);

	internal static unsafe std.@string* ToStringPointer(boost.optional_detail.aligned_storage_string* storage) => &storage->_Value;

	internal static unsafe void DestroyOptionalBaseStringValue(boost.optional_detail.optional_base_string* optional)
	{
		ReleaseString(GetOptionalBaseStringValuePointer(optional));
		optional->m_initialized = 0;
	}

	// Blocks: none for 0 bytes; the byte count is not needed to free.
	internal static unsafe void* AllocateBlock(ulong bytes) => bytes == 0 ? null : (void*)Marshal.AllocHGlobal((IntPtr)(long)bytes);

	internal static unsafe void FreeBlock(void* block, ulong bytes) => Marshal.FreeHGlobal((IntPtr)block);

	// Byte counts of count elements; they throw when the product overflows, as the C++ library does.
	internal static ulong SizeOf184ByteElements(ulong count) => SizeOfElements(count, 184);

	internal static ulong SizeOf144ByteElements(ulong count) => SizeOfElements(count, 144);

	internal static ulong SizeOf72ByteElements(ulong count) => SizeOfElements(count, 72);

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

	internal static unsafe std.@string* ConstructStringFromPtr(std.@string* target, sbyte* _Ptr, ulong _Count) => (std.@string*)ConstructString(target, _Ptr, _Count, 1);

	internal static unsafe std.wstring* ConstructWstringFromPtr(std.wstring* target, char* _Ptr, ulong _Count) => (std.wstring*)ConstructString(target, _Ptr, _Count, 2);

	// Copies count units of unit bytes inline when they fit in 16 bytes with the NUL, else into a block.
	private static unsafe void* ConstructString(void* target, void* source, ulong count, ulong unit)
	{
		std.@string* s = (std.@string*)target;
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
	internal static unsafe void ReleaseString(std.@string* value)
	{
		if (value->_Myres > 15) FreeBlock(value->_Ptr, value->_Myres + 1);
		value->_Mysize = 0;
		value->_Myres = 15;
		value->_Buf[0] = 0;
	}

	// Sentinel: a self-link.
	internal static unsafe void InitSentinel(std.list_val* head) => head->_Myhead = (std.list_node*)head;

	internal static unsafe std.list_node* GetSentinelPointer(std.list_val* head) => head->_Myhead;

	// Error-info references: the last release frees the container and nulls the holder.
	internal static unsafe void ReleaseErrorInfoContainer(boost.exception_detail.refcount_ptr* holder)
	{
		if (holder->px_ != null && --holder->px_->count_ == 0)
		{
			FreeBlock(holder->px_, (ulong)sizeof(boost.exception_detail.error_info_container));
			holder->px_ = null;
		}
	}

	internal static unsafe void AddErrorInfoContainerRef(boost.exception_detail.refcount_ptr* holder)
	{
		if (holder->px_ != null) holder->px_->count_++;
	}

	// Codecvt length without conversion: the smaller of count and the range.
	internal static unsafe int ConvertMbRangeCore(std.codecvt* facet, _Mbstatet* _State, sbyte* _First1, sbyte* _Last1, ulong _Count)
		=> (int)Math.Min(_Count, (ulong)(_Last1 - _First1));

	// Appending to vectors: a bytewise copy of the element.
	internal static unsafe void AssignIntValue(std.vector_int* target, int* _Val) => Append(target, _Val, sizeof(int));

	internal static unsafe void AssignToolSearchValue(std.vector_OpToolSearch* target, OpToolSearch* _Val) => Append(target, _Val, (ulong)sizeof(OpToolSearch));

	internal static unsafe void AssignToolAssignValue(std.vector_OpToolAssign* target, OpToolAssign* _Val) => Append(target, _Val, (ulong)sizeof(OpToolAssign));

	internal static unsafe void AssignOperationAssignValue(std.vector_TpOperationAssign* target, TpOperationAssign* _Val) => Append(target, _Val, (ulong)sizeof(TpOperationAssign));

	// The copy gets its own face list.
	internal static unsafe void AssignGeometryOpValue(std.vector_TpOpGeometry* target, TpOpGeometry* _Val)
	{
		TpOpGeometry* copy = (TpOpGeometry*)Append(target, _Val, (ulong)sizeof(TpOpGeometry));
		std.vector_val_int faces = copy->FaceList._Mypair;
		copy->FaceList = default(std.vector_int);
		for (int* face = faces._Myfirst; face < faces._Mylast; face++) AssignIntValue(&copy->FaceList, face);
	}

	// Releasing vectors; only TpOpGeometry has a known element destructor.
	internal static unsafe void ReleaseTpOpGeometryVectorStorage(std.vector_TpOpGeometry* container)
	{
		for (TpOpGeometry* g = container->_Mypair._Myfirst; g < container->_Mypair._Mylast; g++) ReleaseTpOpGeometry(g);
		ReleaseVector(container);
	}

	internal static unsafe void ReleaseIntVectorStorage(std.vector_int* container) => ReleaseVector(container);

	internal static unsafe void ReleaseHoleStepInfoVectorStorage(std.vector_HoleStepInfo* container) => ReleaseVector(container);

	internal static unsafe void ReleaseHoleStepFaceVectorStorage(std.vector_HoleStepFace* container) => ReleaseVector(container);

	internal static unsafe void ReleaseEdgeInfoVectorStorage(std.vector_EdgeInfo* container) => ReleaseVector(container);

	internal static unsafe void ReleaseOpToolAssignVectorStorage(std.vector_OpToolAssign* container) => ReleaseVector(container);

	internal static unsafe void ReleaseVoidVectorStorage(std.vector_void* container) => ReleaseVector(container);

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

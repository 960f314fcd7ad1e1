// Native structs that NativeHelpers points to, laid out as its code implies (64-bit, C++ library member
// names). All internal: visible global structs would shadow the add-in's classes of the same names.
using System.Runtime.InteropServices;

// Elements whose fields NativeHelpers does not read; only their strides are fixed.
internal unsafe struct HoleStepInfo { private fixed byte _Data[184]; }
internal unsafe struct HoleStepFace { private fixed byte _Data[144]; }
internal unsafe struct EdgeInfo { private fixed byte _Data[312]; }
internal unsafe struct NativeLinkRecord { private fixed byte _Data[24]; }

// 72 bytes, beginning with the face list that ReleaseTpOpGeometry releases.
internal struct TpOpGeometry
{
	public std.vector_int FaceList;
	public double StepTop_X, StepTop_Y, StepTop_Z, StepBtm_X, StepBtm_Y, StepBtm_Z;
}

// Elements with no layout in NativeHelpers.
internal struct OpToolSearch { }
internal struct OpToolAssign { }
internal struct TpOperationAssign { }

// Opaque: only pointed to or passed on.
internal struct type_info { }
internal struct _iobuf { }
internal struct _Mbstatet { }

namespace std
{
	// Release chain: each layer begins with the next one.
	internal struct fh { public fi _Base; }
	internal struct fi { public fj _Base; }
	internal struct fj { public fk _Base; }
	internal struct fk { public fl _Base; }
	internal struct fl { public fm _Base; }
	internal struct fm { public hf _Base; }
	internal struct hf { }

	internal struct exception { }

	// Narrow string: 16 inline bytes (capacity 15) or a heap pointer, then size and capacity.
	[StructLayout(LayoutKind.Explicit)]
	internal unsafe struct @string
	{
		[FieldOffset(0)] public fixed sbyte _Buf[16];
		[FieldOffset(0)] public sbyte* _Ptr;
		[FieldOffset(16)] public ulong _Mysize;
		[FieldOffset(24)] public ulong _Myres;
	}

	// Wide string of 2-byte units, same layout (capacity 7 inline).
	[StructLayout(LayoutKind.Explicit)]
	internal unsafe struct wstring
	{
		[FieldOffset(0)] public fixed char _Buf[8];
		[FieldOffset(0)] public char* _Ptr;
		[FieldOffset(16)] public ulong _Mysize;
		[FieldOffset(24)] public ulong _Myres;
	}

	// Vectors (first, last and end of the element block) and their value parts; the allocators are empty.
	internal unsafe struct vector_OpToolSearch { public OpToolSearch* _Myfirst, _Mylast, _Myend; }
	internal unsafe struct vector_OpToolAssign { public OpToolAssign* _Myfirst, _Mylast, _Myend; }
	internal unsafe struct vector_TpOperationAssign { public TpOperationAssign* _Myfirst, _Mylast, _Myend; }
	internal struct vector_HoleStepInfo { public vector_val_HoleStepInfo _Mypair; }
	internal unsafe struct vector_val_HoleStepInfo { public HoleStepInfo* _Myfirst, _Mylast, _Myend; }
	internal struct allocator_HoleStepInfo { }
	internal struct vector_HoleStepFace { public vector_val_HoleStepFace _Mypair; }
	internal unsafe struct vector_val_HoleStepFace { public HoleStepFace* _Myfirst, _Mylast, _Myend; }
	internal struct allocator_HoleStepFace { }
	internal struct vector_EdgeInfo { public vector_val_EdgeInfo _Mypair; }
	internal unsafe struct vector_val_EdgeInfo { public EdgeInfo* _Myfirst, _Mylast, _Myend; }
	internal struct allocator_EdgeInfo { }
	internal struct vector_TpOpGeometry { public vector_val_TpOpGeometry _Mypair; }
	internal unsafe struct vector_val_TpOpGeometry { public TpOpGeometry* _Myfirst, _Mylast, _Myend; }
	internal struct allocator_TpOpGeometry { }
	internal struct vector_void { public vector_val_void _Mypair; }
	internal unsafe struct vector_val_void { public void* _Myfirst, _Mylast, _Myend; }
	internal struct allocator_void { }
	internal struct vector_int { public vector_val_int _Mypair; }
	internal unsafe struct vector_val_int { public int* _Myfirst, _Mylast, _Myend; }
	internal struct allocator_int { }

	// Container whose head holds the sentinel link.
	internal struct list { public list_val _Base; }
	internal unsafe struct list_val { public list_node* _Myhead; }
	internal unsafe struct list_node { public list_node* _Next; }

	// Allocators, and the 16-byte element of ij.
	internal struct ig { }
	internal struct ii { }
	internal struct ij { }
	internal unsafe struct ik { private fixed byte _Data[16]; }

	// Codecvt facet and the property tree's element: never dereferenced.
	internal struct codecvt { }
	internal struct ptree_value { }
}

namespace boost
{
	internal unsafe struct source_location { public sbyte* file_; }
	internal unsafe struct fn { public sbyte* v_; }
	internal unsafe struct fo { public sbyte* v_; }
	internal struct fp { public int v_; }
	internal struct fq { public int v_; }
	internal struct et { }

	// Optionals, each beginning with its storage.
	internal struct optional_string { public optional_detail.optional_base_string _Base; }
	internal struct optional_double { public optional_detail.optional_base_double _Base; }
	internal struct optional_int { public optional_detail.optional_base_int _Base; }
	internal struct optional_bool { public optional_detail.optional_base_bool _Base; }

	namespace optional_detail
	{
		// Byte 0 is the engaged flag; the value follows at its alignment.
		[StructLayout(LayoutKind.Explicit)]
		internal struct optional_base_string { [FieldOffset(0)] public byte m_initialized; [FieldOffset(8)] public aligned_storage_string m_storage; }
		[StructLayout(LayoutKind.Explicit)]
		internal struct optional_base_double { [FieldOffset(0)] public byte m_initialized; [FieldOffset(8)] public double m_storage; }
		[StructLayout(LayoutKind.Explicit)]
		internal struct optional_base_int { [FieldOffset(0)] public byte m_initialized; [FieldOffset(4)] public int m_storage; }
		[StructLayout(LayoutKind.Explicit)]
		internal struct optional_base_bool { [FieldOffset(0)] public byte m_initialized; [FieldOffset(1)] public bool m_storage; }
		internal struct aligned_storage_string { public std.@string _Value; }
	}

	namespace optional_ns
	{
		internal struct in_place_init_t { internal struct init_tag { } }
		internal struct in_place_init_if_t { internal struct init_tag { } }
	}

	namespace typeindex
	{
		internal unsafe struct stl_type_index { public type_info* data_; }
	}

	namespace _bi
	{
		internal struct list0 { }
	}

	namespace foreach_detail_
	{
		internal struct auto_any_base { }
	}

	namespace exception_detail
	{
		internal unsafe struct refcount_ptr { public error_info_container* px_; }
		internal struct error_info_container { public int count_; }
	}

	namespace iterators.detail
	{
		// The node pointer; the node's value sits at its start.
		internal unsafe struct iterator_base { public std.ptree_value* m_iterator; }
	}

	namespace property_tree
	{
		internal struct file_parser_error { }
		internal struct fy { public std.@string _Base; }
		internal struct basic_ptree { internal struct iterator { public iterators.detail.iterator_base _Base; } }

		namespace json_parser
		{
			internal struct json_parser_error { public file_parser_error _Base; }

			namespace detail
			{
				internal struct external_ascii_superset_encoding { }
				internal struct utf8_utf8_encoding { }
			}
		}
	}
}

namespace nlohmann.json_abi_v3_11_2
{
	// Byte 0 is the value_t tag (2 = array).
	internal struct basic_json { public byte m_type; }
	internal unsafe struct ih { private fixed byte _Data[40]; }
}

// Native structs that Module1 points to, laid out as its code implies (64-bit, C++ library member
// names). All internal: visible global structs would shadow the add-in's classes of the same names.
using System.Runtime.InteropServices;

// Elements whose fields Module1 does not read; only their strides are fixed.
internal unsafe struct HoleStepInfo { private fixed byte _Data[184]; }
internal unsafe struct HoleStepFace { private fixed byte _Data[144]; }
internal unsafe struct EdgeInfo { private fixed byte _Data[312]; }
internal unsafe struct NativeLinkRecord { private fixed byte _Data[24]; }

// 72 bytes, beginning with the face list that ReleaseHeGeometry releases.
internal struct TpOpGeometry
{
	public std.he FaceList;
	public double StepTop_X, StepTop_Y, StepTop_Z, StepBtm_X, StepBtm_Y, StepBtm_Z;
}

// Elements with no layout in Module1.
internal struct OpToolSearch { }
internal struct OpToolAssign { }
internal struct TpOperationAssign { }

// Vectors: first, last and end of the element block.
internal unsafe struct NativeOffsetRecord { public TpOperationAssign* _Myfirst, _Mylast, _Myend; }
internal struct NativeFlagRecord { public std.iy _Mypair; }
internal struct NativeTokenRecord { public std.ja _Mypair; }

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
	internal unsafe struct fs
	{
		[FieldOffset(0)] public fixed sbyte _Buf[16];
		[FieldOffset(0)] public sbyte* _Ptr;
		[FieldOffset(16)] public ulong _Mysize;
		[FieldOffset(24)] public ulong _Myres;
	}

	// Wide string of 2-byte units, same layout (capacity 7 inline).
	[StructLayout(LayoutKind.Explicit)]
	internal unsafe struct fg
	{
		[FieldOffset(0)] public fixed char _Buf[8];
		[FieldOffset(0)] public char* _Ptr;
		[FieldOffset(16)] public ulong _Mysize;
		[FieldOffset(24)] public ulong _Myres;
	}

	// Vectors and their value parts; the allocators (hn, ho, hp, hx, hy, ia) are empty.
	internal unsafe struct fx { public OpToolSearch* _Myfirst, _Mylast, _Myend; }
	internal unsafe struct gy { public OpToolAssign* _Myfirst, _Mylast, _Myend; }
	internal struct gj { public io _Mypair; }
	internal unsafe struct io { public HoleStepInfo* _Myfirst, _Mylast, _Myend; }
	internal struct hn { }
	internal struct gk { public ip _Mypair; }
	internal unsafe struct ip { public HoleStepFace* _Myfirst, _Mylast, _Myend; }
	internal struct ho { }
	internal struct gl { public iq _Mypair; }
	internal unsafe struct iq { public EdgeInfo* _Myfirst, _Mylast, _Myend; }
	internal struct hp { }
	internal unsafe struct iy { public TpOpGeometry* _Myfirst, _Mylast, _Myend; }
	internal struct hx { }
	internal unsafe struct ja { public void* _Myfirst, _Mylast, _Myend; }
	internal struct hy { }
	internal struct he { public jd _Mypair; }
	internal unsafe struct jd { public int* _Myfirst, _Mylast, _Myend; }
	internal struct ia { }

	// Container whose head holds the sentinel link.
	internal struct ic { public ez _Base; }
	internal unsafe struct ez { public ie* _Myhead; }
	internal unsafe struct ie { public ie* _Next; }

	// Allocators, and the 16-byte element of ij.
	internal struct ig { }
	internal struct ii { }
	internal struct ij { }
	internal unsafe struct ik { private fixed byte _Data[16]; }

	// Codecvt facet and the property tree's element: never dereferenced.
	internal struct gd { }
	internal struct gh { }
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
	internal struct fz { public optional_detail.gf _Base; }
	internal struct ga { public optional_detail.hj _Base; }
	internal struct gb { public optional_detail.hk _Base; }
	internal struct gc { public optional_detail.hl _Base; }

	namespace optional_detail
	{
		// Byte 0 is the engaged flag; the value follows at its alignment.
		[StructLayout(LayoutKind.Explicit)]
		internal struct gf { [FieldOffset(0)] public byte m_initialized; [FieldOffset(8)] public il m_storage; }
		[StructLayout(LayoutKind.Explicit)]
		internal struct hj { [FieldOffset(0)] public byte m_initialized; [FieldOffset(8)] public double m_storage; }
		[StructLayout(LayoutKind.Explicit)]
		internal struct hk { [FieldOffset(0)] public byte m_initialized; [FieldOffset(4)] public int m_storage; }
		[StructLayout(LayoutKind.Explicit)]
		internal struct hl { [FieldOffset(0)] public byte m_initialized; [FieldOffset(1)] public bool m_storage; }
		internal struct il { public std.fs _Value; }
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
		internal unsafe struct hd { public error_info_container* px_; }
		internal struct error_info_container { public int count_; }
	}

	namespace iterators.detail
	{
		// The node pointer; the node's value sits at its start.
		internal unsafe struct gg { public std.gh* m_iterator; }
	}

	namespace property_tree
	{
		internal struct file_parser_error { }
		internal struct fy { public std.fs _Base; }
		internal struct fw { internal struct iterator { public iterators.detail.gg _Base; } }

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
	internal struct fv { public byte m_type; }
	internal unsafe struct ih { private fixed byte _Data[40]; }
}

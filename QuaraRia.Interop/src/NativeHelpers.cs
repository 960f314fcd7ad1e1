/*
 * Static helpers that work directly on the memory of native C++ objects reached through raw
 * pointers, reading or writing their leading field or forwarding the pointer, reinterpreted, to
 * another helper. They fall into a few groups: chains of release calls, accessors for single-field
 * structures, byte classifiers for a JSON reader that compare against ASCII values, wrappers for
 * optional values that test a leading flag byte, vector allocator helpers that turn an element
 * count into a byte size with a fixed stride, and reference handling for an error-info holder.
 * None of the helpers keeps state of its own; all state lives in native memory owned by the
 * caller. Some helpers need calls in a set order: an allocation and its release must use the same
 * count, and a holder's old container is released before the new one is stored.
 */
using System.Runtime.InteropServices;

internal partial class NativeHelpers
{
	/// <summary>
	/// Each Release*Layer method in this run only reinterprets the pointer as the next type and
	/// passes it on, so the address handed to ReleaseFhLayer reaches ReleaseHfLayer unchanged,
	/// through Fi, Fj, Fk, Fl and Fm in that order.
	/// </summary>
	internal static unsafe void ReleaseFhLayer(std.fh* layer)
	{
		ReleaseFiLayer((std.fi*)layer);
	}

	internal static unsafe void ReleaseFiLayer(std.fi* layer)
	{
		ReleaseFjLayer((std.fj*)layer);
	}

	internal static unsafe void ReleaseFjLayer(std.fj* layer)
	{
		ReleaseFkLayer((std.fk*)layer);
	}

	internal static unsafe void ReleaseFkLayer(std.fk* layer)
	{
		ReleaseFlLayer((std.fl*)layer);
	}

	internal static unsafe void ReleaseFlLayer(std.fl* layer)
	{
		ReleaseFmLayer((std.fm*)layer);
	}

	internal static unsafe void ReleaseFmLayer(std.fm* layer)
	{
		ReleaseHfLayer((std.hf*)layer);
	}

	/// <summary>
	/// Reads the pointer-sized value stored at offset zero of the location and returns it as a char
	/// pointer; nothing is copied.
	/// </summary>
	internal static unsafe sbyte* GetSourceLocationFile(boost.source_location* location)
	{
		return *(sbyte**)location;
	}

	/// <summary>
	/// Stores value in the first pointer-sized slot of target and returns target so calls can be
	/// chained; SetFoPointer does the same for its own type.
	/// </summary>
	internal static unsafe boost.fn* SetFnPointer(boost.fn* target, sbyte* value)
	{
		*(sbyte**)target = value;
		return target;
	}

	internal static unsafe boost.fo* SetFoPointer(boost.fo* target, sbyte* value)
	{
		*(sbyte**)target = value;
		return target;
	}

	/// <summary>
	/// Overwrites the first four bytes of target with value and returns target; SetFqValue is
	/// identical for its own type.
	/// </summary>
	internal static unsafe boost.fp* SetFpValue(boost.fp* target, int value)
	{
		*(int*)target = value;
		return target;
	}

	internal static unsafe boost.fq* SetFqValue(boost.fq* target, int value)
	{
		*(int*)target = value;
		return target;
	}

	internal static unsafe void NoOpException(std.exception* exception)
	{
	}

	/// <summary>
	/// Returns target unchanged; no bytes are written and the tag argument is not read, so the tag
	/// type carries no data here.
	/// </summary>
	internal static unsafe boost.optional_ns.in_place_init_t* InitInPlaceTag(boost.optional_ns.in_place_init_t* target, boost.optional_ns.in_place_init_t.init_tag tag)
	{
		return target;
	}

	internal static unsafe boost.optional_ns.in_place_init_if_t* InitInPlaceIfTag(boost.optional_ns.in_place_init_if_t* target, boost.optional_ns.in_place_init_if_t.init_tag tag)
	{
		return target;
	}

	/// <summary>
	/// Stores data as the only field at offset zero; GetStlTypeInfo reads the same slot back, so a
	/// pointer set here is returned there unchanged.
	/// </summary>
	internal static unsafe boost.typeindex.stl_type_index* SetStlTypeInfo(boost.typeindex.stl_type_index* index, type_info* data)
	{
		*(type_info**)index = data;
		return index;
	}

	internal static unsafe type_info* GetStlTypeInfo(boost.typeindex.stl_type_index* index)
	{
		return *(type_info**)index;
	}

	internal static unsafe boost._bi.list0* GetList0Self(boost._bi.list0* list)
	{
		return list;
	}

	internal static unsafe boost.et* GetEtSelf(boost.et* value)
	{
		return value;
	}

	/// <summary>
	/// Reinterprets the JSON parser error as its file-parser error layout and releases it through
	/// ReleaseFileParserError.
	/// </summary>
	internal static unsafe void ReleaseJsonParserError(boost.property_tree.json_parser.json_parser_error* error)
	{
		ReleaseFileParserError((boost.property_tree.file_parser_error*)error);
	}

	/// <summary>
	/// The byte classifiers below return a one-byte bool and decide from the byte value alone; 10
	/// is the ASCII line feed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNewlineChar(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 10;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsJsonWhitespace(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		// Space (32), tab (9), line feed (10) and carriage return (13) count as whitespace; any
		// other byte, including form feed, returns false.
		switch (c)
		{
			case 32:
			case 9:
			case 10:
			case 13:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// True only for the ASCII hyphen-minus (45); IsSignChar below also accepts plus (43).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsMinusSign(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 45;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSignChar(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		switch (c)
		{
			case 43:
			case 45:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDecimalPoint(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 46;
	}

	/// <summary>
	/// Accepts both lower-case e (101) and upper-case E (69).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsExponentMarker(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		switch (c)
		{
			case 101:
			case 69:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Only the ASCII digit zero (48) matches; IsNonZeroDigit covers 1 to 9 (49 to 57).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsZeroDigit(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 48;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDigit(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		// The cast to byte turns negative sbyte values into 128 to 255, so a byte such as -48
		// becomes 208 and falls outside 48 to 57 instead of comparing as a negative number.
		return (byte)c >= 48 && (byte)c <= 57;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNonZeroDigit(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return (byte)c >= 49 && (byte)c <= 57;
	}

	/// <summary>
	/// These single-character tests check the ASCII codes for double quote (34), backslash (92),
	/// slash (47), comma (44), brackets (91, 93), colon (58) and braces (123, 125).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsQuoteChar(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 34;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsBackslash(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 92;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSlash(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 47;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsComma(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 44;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsOpenBracket(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 91;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCloseBracket(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 93;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsColon(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 58;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsOpenBrace(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 123;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCloseBrace(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 125;
	}

	/// <summary>
	/// The IsLetter* tests match lower-case ASCII letters only (97 for a through 117 for u); an
	/// upper-case letter returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterA(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 97;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterB(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 98;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterE(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 101;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterF(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 102;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterL(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 108;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterN(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 110;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterR(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 114;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterS(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 115;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterT(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 116;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterU(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		return c == 117;
	}

	/// <summary>
	/// Converts one ASCII hex digit to its value 0 to 15, or returns -1 for any other byte, so
	/// callers must test for a negative result before using it.
	/// </summary>
	internal static unsafe int HexDigitValue(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int result;
		// The byte cast keeps bytes at or above 128 out of every range, so they end in the -1
		// branch.
		if ((byte)c >= 48 && (byte)c <= 57)
		{
			result = (byte)c - 48;
		}
		else if ((byte)c >= 65 && (byte)c <= 70)
		{
			// Upper-case letters A to F: 'B' (66) gives 66 - 65 + 10 = 11.
			result = (byte)c - 65 + 10;
		}
		else if ((byte)c >= 97 && (byte)c <= 102)
		{
			// Lower-case letters a to f: 'f' (102) gives 102 - 97 + 10 = 15.
			result = (byte)c - 97 + 10;
		}
		else
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Returns the byte as given; no translation is applied between the two UTF-8 sides.
	/// </summary>
	internal static unsafe sbyte CopyUtf8Char(boost.property_tree.json_parser.detail.utf8_utf8_encoding* encoding, sbyte c)
	{
		return c;
	}

	/// <summary>
	/// Masks the top two bits (192 is 0xC0) and compares them with 10 (128 is 0x80), the UTF-8
	/// continuation pattern: 0xA9 &amp; 0xC0 = 0x80 gives true, while 0xC3 &amp; 0xC0 = 0xC0 gives
	/// false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsUtf8ContinuationByte(boost.property_tree.json_parser.detail.utf8_utf8_encoding* encoding, byte c)
	{
		return (c & 192) == 128;
	}

	/// <summary>
	/// Keeps only the low six bits of the value and sets the continuation prefix 0x80, so the
	/// caller must shift the code point before each call; unmasked 0xE9 gives (0xE9 &amp; 0x3F) |
	/// 0x80 = 0xA9.
	/// </summary>
	internal static unsafe sbyte EncodeUtf8Continuation(boost.property_tree.json_parser.detail.utf8_utf8_encoding* encoding, uint unmasked)
	{
		return (sbyte)(((byte)unmasked & 0x3F) | 0x80);
	}

	/// <summary>
	/// Reads one byte with fgetc and writes it to *_Byte only on success; on -1, the EOF result for
	/// end of input or a read error, the target is left as it was and false is returned.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TryReadByte(sbyte* _Byte, _iobuf* _File)
	{
		bool result;
		int read = fgetc(_File);
		if (read == -1)
		{
			result = false;
		}
		else
		{
			*_Byte = (sbyte)read;
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Writes one byte with fputc and reports success as any result other than -1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TryWriteByte(sbyte _Byte, _iobuf* _File)
	{
		return fputc(_Byte, _File) != -1;
	}

	/// <summary>
	/// Pushes a byte back with ungetc; the cast to byte passes an sbyte of -1 as 255, so a 0xFF
	/// byte is not mistaken for the -1 failure value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TryUngetByte(sbyte* _Byte, _iobuf* _File)
	{
		return ungetc((byte)(*_Byte), _File) != -1;
	}

	/// <summary>
	/// Returns false whatever the argument points to.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AutoAnyAlwaysFalse(boost.foreach_detail_.auto_any_base* value)
	{
		return false;
	}

	/// <summary>
	/// Writes zero through a one-byte view of the flag and returns false, so the stored flag and
	/// the result agree.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ClearBoolFlag(bool* flag)
	{
		*(sbyte*)flag = 0;
		return false;
	}

	/// <summary>
	/// Reinterprets the tree value as a string and releases it with ReleaseString.
	/// </summary>
	internal static unsafe void ReleasePropertyTreeFy(boost.property_tree.fy* value)
	{
		ReleaseString((std.@string*)value);
	}

	/// <summary>
	/// Releasing an optional string runs ReleaseOptionalBaseStringValue and then
	/// ResetOptionalBaseString, which destroys the stored string only when the flag byte is set.
	/// </summary>
	internal static unsafe void ReleaseOptionalString(boost.optional_string* optional)
	{
		ReleaseOptionalBaseStringValue((boost.optional_detail.optional_base_string*)optional);
	}

	/// <summary>
	/// Releases the geometry through its int-vector layout at the same address.
	/// </summary>
	internal static unsafe void ReleaseTpOpGeometry(TpOpGeometry* geometry)
	{
		ReleaseIntVector((std.vector_int*)geometry);
	}

	/// <summary>
	/// Negates HasValueOptionalDouble, which ends in reading the leading flag byte of the optional;
	/// the int, bool and string variants below work the same way.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueOptionalDouble(boost.optional_double* optional)
	{
		return !HasValueOptionalDouble(optional);
	}

	/// <summary>
	/// Returns a pointer into the optional's storage through the base layout; callers should check
	/// HasValueOptionalDouble first, as this call does not test the flag.
	/// </summary>
	internal static unsafe double* GetOptionalDoubleValuePointer(boost.optional_double* optional)
	{
		return GetOptionalBaseDoubleValuePointer((boost.optional_detail.optional_base_double*)optional);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueOptionalInt(boost.optional_int* optional)
	{
		return !HasValueOptionalInt(optional);
	}

	internal static unsafe int* GetOptionalIntValuePointer(boost.optional_int* optional)
	{
		return GetOptionalBaseIntValuePointer((boost.optional_detail.optional_base_int*)optional);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueOptionalBool(boost.optional_bool* optional)
	{
		return !HasValueOptionalBool(optional);
	}

	internal static unsafe bool* GetOptionalBoolValuePointer(boost.optional_bool* optional)
	{
		return GetOptionalBaseBoolValuePointer((boost.optional_detail.optional_base_bool*)optional);
	}

	/// <summary>
	/// Forwards the vector and element pointer to AssignToolSearchValue; the other Assign* methods
	/// below forward in the same way.
	/// </summary>
	internal static unsafe void AssignToolSearch(std.vector_OpToolSearch* target, OpToolSearch* _Val)
	{
		AssignToolSearchValue(target, _Val);
	}

	/// <summary>
	/// The three facet queries below return fixed results: 0, 6 and false, whatever the facet
	/// holds.
	/// </summary>
	internal static unsafe int GetZeroSize(std.codecvt* facet)
	{
		return 0;
	}

	internal static unsafe int GetFixedSixValue(std.codecvt* facet)
	{
		return 6;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AlwaysFalseState(std.codecvt* facet)
	{
		return false;
	}

	/// <summary>
	/// Forwards the state, the byte range and the count unchanged to ConvertMbRangeCore and returns
	/// its result.
	/// </summary>
	internal static unsafe int ConvertMbRange(std.codecvt* facet, _Mbstatet* _State, sbyte* _First1, sbyte* _Last1, ulong _Count)
	{
		return ConvertMbRangeCore(facet, _State, _First1, _Last1, _Count);
	}

	/// <summary>
	/// Sets *_Mid2 to _First2, so the caller sees that no output bytes were written, and returns
	/// the constant 3 without touching the state or the range.
	/// </summary>
	internal static unsafe int SetMbMidPointer(std.codecvt* facet, _Mbstatet* _State, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
	{
		*_Mid2 = _First2;
		return 3;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueOptionalString(boost.optional_string* optional)
	{
		return !HasValueOptionalString(optional);
	}

	internal static unsafe std.@string* GetOptionalStringValuePointer(boost.optional_string* optional)
	{
		return GetOptionalBaseStringValuePointer((boost.optional_detail.optional_base_string*)optional);
	}

	internal static unsafe void ReleaseOptionalBaseStringValue(boost.optional_detail.optional_base_string* optional)
	{
		ResetOptionalBaseString(optional);
	}

	/// <summary>
	/// Reinterprets the iterator base as a property-tree iterator at the same address through
	/// CastIteratorBaseAlt.
	/// </summary>
	internal static unsafe boost.property_tree.basic_ptree.iterator* GetPropertyTreeIterator(boost.iterators.detail.iterator_base* iterator)
	{
		return CastIteratorBaseAlt(iterator);
	}

	/// <summary>
	/// CastIteratorBase and the cast back to iterator_base keep the address the same, so
	/// GetPtreeValueFromIteratorBase sees the original iterator.
	/// </summary>
	internal static unsafe std.ptree_value* GetPtreeValueFromIterator(boost.iterators.detail.iterator_base* iterator)
	{
		// The element pointer passes through CopyPtreeValue and GetPtreeValuePointer before it is returned.
		return CopyPtreeValue(GetPtreeValueFromIteratorBase((boost.iterators.detail.iterator_base*)CastIteratorBase(iterator)));
	}

	/// <summary>
	/// Each Release*Vector method frees through its matching *Storage routine, taking the container
	/// pointer as given.
	/// </summary>
	internal static unsafe void ReleaseHoleStepInfoVector(std.vector_HoleStepInfo* container)
	{
		ReleaseHoleStepInfoVectorStorage(container);
	}

	internal static unsafe void ReleaseHoleStepFaceVector(std.vector_HoleStepFace* container)
	{
		ReleaseHoleStepFaceVectorStorage(container);
	}

	internal static unsafe void ReleaseEdgeInfoVector(std.vector_EdgeInfo* container)
	{
		ReleaseEdgeInfoVectorStorage(container);
	}

	internal static unsafe void AssignOperationAssign(std.vector_TpOperationAssign* target, TpOperationAssign* _Val)
	{
		AssignOperationAssignValue(target, _Val);
	}

	internal static unsafe void AssignGeometryOp(std.vector_TpOpGeometry* target, TpOpGeometry* _Val)
	{
		AssignGeometryOpValue(target, _Val);
	}

	internal static unsafe void ReleaseTpOpGeometryVector(std.vector_TpOpGeometry* container)
	{
		ReleaseTpOpGeometryVectorStorage(container);
	}

	internal static unsafe void AssignToolAssign(std.vector_OpToolAssign* target, OpToolAssign* _Val)
	{
		AssignToolAssignValue(target, _Val);
	}

	internal static unsafe void ReleaseOpToolAssignVector(std.vector_OpToolAssign* container)
	{
		ReleaseOpToolAssignVectorStorage(container);
	}

	internal static unsafe void ReleaseVoidVector(std.vector_void* container)
	{
		ReleaseVoidVectorStorage(container);
	}

	/// <summary>
	/// Returns the container pointer stored at offset zero of the holder, without changing its
	/// reference count.
	/// </summary>
	internal static unsafe boost.exception_detail.error_info_container* GetErrorInfoContainer(boost.exception_detail.refcount_ptr* holder)
	{
		return *(boost.exception_detail.error_info_container**)holder;
	}

	/// <summary>
	/// Copies the raw container pointer out of other and hands it to SetErrorInfoHolder, so holder
	/// ends up sharing other's container; other is not changed.
	/// </summary>
	internal static unsafe boost.exception_detail.refcount_ptr* AssignErrorInfo(boost.exception_detail.refcount_ptr* holder, boost.exception_detail.refcount_ptr* other)
	{
		SetErrorInfoHolder(holder, *(boost.exception_detail.error_info_container**)other);
		return holder;
	}

	/// <summary>
	/// Delegates to ReleaseErrorInfoContainer; SetErrorInfoHolder uses the same call before storing
	/// a new pointer.
	/// </summary>
	internal static unsafe void ReleaseErrorInfoHolder(boost.exception_detail.refcount_ptr* holder)
	{
		ReleaseErrorInfoContainer(holder);
	}

	/// <summary>
	/// Writes zero over the holder's eight-byte pointer slot without a release call, so callers
	/// that need the old reference dropped must call ReleaseErrorInfoHolder first.
	/// </summary>
	internal static unsafe boost.exception_detail.refcount_ptr* ClearErrorInfoHolder(boost.exception_detail.refcount_ptr* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// Passes the element pointer through PassIntPointer before AssignIntValue stores it into the
	/// vector.
	/// </summary>
	internal static unsafe void AssignInt(std.vector_int* target, int* _Val)
	{
		AssignIntValue(target, PassIntPointer(_Val));
	}

	internal static unsafe void ReleaseIntVector(std.vector_int* container)
	{
		ReleaseIntVectorStorage(container);
	}

	/// <summary>
	/// Builds the wide string through ConstructWstringFromPtr, which measures the null-terminated
	/// input before copying; ConstructStringFromChar does the same for narrow strings.
	/// </summary>
	internal static unsafe std.wstring* ConstructWstringFromChar(std.wstring* target, char* _Ptr)
	{
		return ConstructWstringFromPtr(target, _Ptr);
	}

	internal static unsafe std.@string* ConstructStringFromChar(std.@string* target, sbyte* _Ptr)
	{
		return ConstructStringFromPtr(target, _Ptr);
	}

	/// <summary>
	/// Each HasValueOptional* method reinterprets the optional as its base layout and reads the
	/// engaged flag through the matching HasValueOptionalBase* method.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalDouble(boost.optional_double* optional)
	{
		return HasValueOptionalBaseDouble((boost.optional_detail.optional_base_double*)optional);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalInt(boost.optional_int* optional)
	{
		return HasValueOptionalBaseInt((boost.optional_detail.optional_base_int*)optional);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalBool(boost.optional_bool* optional)
	{
		return HasValueOptionalBaseBool((boost.optional_detail.optional_base_bool*)optional);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalString(boost.optional_string* optional)
	{
		return HasValueOptionalBaseString((boost.optional_detail.optional_base_string*)optional);
	}

	/// <summary>
	/// Destroys the stored string only when the leading flag byte is nonzero, so resetting an empty
	/// optional does nothing.
	/// </summary>
	internal static unsafe void ResetOptionalBaseString(boost.optional_detail.optional_base_string* optional)
	{
		if (*(byte*)optional != 0)
		{
			DestroyOptionalBaseStringValue(optional);
		}
	}

	/// <summary>
	/// Both cast helpers keep the same address; each is a plain reinterpretation with no checks.
	/// </summary>
	internal static unsafe boost.property_tree.basic_ptree.iterator* CastIteratorBase(boost.iterators.detail.iterator_base* iterator)
	{
		return (boost.property_tree.basic_ptree.iterator*)iterator;
	}

	internal static unsafe boost.property_tree.basic_ptree.iterator* CastIteratorBaseAlt(boost.iterators.detail.iterator_base* iterator)
	{
		return (boost.property_tree.basic_ptree.iterator*)iterator;
	}

	/// <summary>
	/// Casts the base to the full iterator and then reads the element it refers to with
	/// GetIteratorValue.
	/// </summary>
	internal static unsafe std.ptree_value* GetPtreeValueFromIteratorBase(boost.iterators.detail.iterator_base* iterator)
	{
		return GetIteratorValue(CastIteratorBase(iterator));
	}

	/// <summary>
	/// Returns whatever GetPtreeValuePointer gives for the same element; no value is copied in this
	/// method.
	/// </summary>
	internal static unsafe std.ptree_value* CopyPtreeValue(std.ptree_value* value)
	{
		return GetPtreeValuePointer(value);
	}

	/// <summary>
	/// The allocator is read at the container's start address: the vector is viewed as its value
	/// layout, and that layout in turn as the allocator; the Alt variants take the same path.
	/// </summary>
	internal static unsafe std.allocator_HoleStepInfo* GetHoleStepInfoAllocatorFromVector(std.vector_HoleStepInfo* container)
	{
		return CastHoleStepInfoAllocatorFromVal((std.vector_val_HoleStepInfo*)container);
	}

	internal static unsafe std.allocator_HoleStepInfo* GetHoleStepInfoAllocatorFromVectorAlt(std.vector_HoleStepInfo* container)
	{
		return CastHoleStepInfoAllocatorFromValAlt((std.vector_val_HoleStepInfo*)container);
	}

	/// <summary>
	/// Returns the destination allocator unchanged and does not read _Al; the other
	/// Assign*Allocator methods below behave the same.
	/// </summary>
	internal static unsafe std.allocator_HoleStepInfo* AssignHoleStepInfoAllocator(std.allocator_HoleStepInfo* allocator, std.allocator_HoleStepInfo* _Al)
	{
		return allocator;
	}

	internal static unsafe std.allocator_HoleStepFace* GetHoleStepFaceAllocatorFromVector(std.vector_HoleStepFace* container)
	{
		return CastHoleStepFaceAllocatorFromVal((std.vector_val_HoleStepFace*)container);
	}

	internal static unsafe std.allocator_HoleStepFace* GetHoleStepFaceAllocatorFromVectorAlt(std.vector_HoleStepFace* container)
	{
		return CastHoleStepFaceAllocatorFromValAlt((std.vector_val_HoleStepFace*)container);
	}

	internal static unsafe std.allocator_HoleStepFace* AssignHoleStepFaceAllocator(std.allocator_HoleStepFace* allocator, std.allocator_HoleStepFace* _Al)
	{
		return allocator;
	}

	internal static unsafe std.allocator_EdgeInfo* GetEdgeInfoAllocatorFromVector(std.vector_EdgeInfo* container)
	{
		return CastEdgeInfoAllocatorFromVal((std.vector_val_EdgeInfo*)container);
	}

	internal static unsafe std.allocator_EdgeInfo* AssignEdgeInfoAllocator(std.allocator_EdgeInfo* allocator, std.allocator_EdgeInfo* _Al)
	{
		return allocator;
	}

	internal static unsafe std.allocator_TpOpGeometry* GetTpOpGeometryAllocatorFromVector(std.vector_TpOpGeometry* container)
	{
		return CastTpOpGeometryAllocatorFromVal((std.vector_val_TpOpGeometry*)container);
	}

	internal static unsafe std.allocator_TpOpGeometry* GetTpOpGeometryAllocatorFromVectorAlt(std.vector_TpOpGeometry* container)
	{
		return CastTpOpGeometryAllocatorFromValAlt((std.vector_val_TpOpGeometry*)container);
	}

	/// <summary>
	/// Views the void vector's value layout as its allocator through CastToVoidAllocatorPointer.
	/// </summary>
	internal static unsafe std.allocator_void* GetVoidAllocatorFromVector(std.vector_void* container)
	{
		return CastToVoidAllocatorPointer((std.vector_val_void*)container);
	}

	internal static unsafe std.allocator_void* AssignVoidAllocator(std.allocator_void* allocator, std.allocator_void* _Al)
	{
		return allocator;
	}

	/// <summary>
	/// Compares the first byte of the JSON value with 2 and reads nothing else.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasTagTwo(nlohmann.json_abi_v3_11_2.basic_json* json)
	{
		return *(byte*)json == 2;
	}

	/// <summary>
	/// Both basic_json hooks below take their arguments and return without acting on them.
	/// </summary>
	internal static unsafe void NoOpBasicJson(nlohmann.json_abi_v3_11_2.basic_json* json)
	{
	}

	internal static unsafe void NoOpCheckParents(nlohmann.json_abi_v3_11_2.basic_json* json, [MarshalAs(UnmanagedType.U1)] bool check_parents)
	{
	}

	/// <summary>
	/// The order matters: the current container is released first, then the new pointer is stored,
	/// then the stored container gets a reference, so the holder counts only the container it now
	/// holds.
	/// </summary>
	internal static unsafe void SetErrorInfoHolder(boost.exception_detail.refcount_ptr* holder, boost.exception_detail.error_info_container* px)
	{
		ReleaseErrorInfoContainer(holder);
		*(boost.exception_detail.error_info_container**)holder = px;
		AddErrorInfoContainerRef(holder);
	}

	/// <summary>
	/// Reaches the int allocator through the vector's value layout at the same address.
	/// </summary>
	internal static unsafe std.allocator_int* GetIntAllocatorFromVector(std.vector_int* container)
	{
		return AsIntAllocatorPointer((std.vector_val_int*)container);
	}

	/// <summary>
	/// Returns the pointer as GetSbytePointer gives it; the characters are not copied.
	/// </summary>
	internal static unsafe sbyte* CopyStringPointer(sbyte* _Val)
	{
		return GetSbytePointer(_Val);
	}

	/// <summary>
	/// Measures the null-terminated wide string with GetWideStringLength, passes the length through
	/// PassLength and calls the three-argument overload with it.
	/// </summary>
	internal static unsafe std.wstring* ConstructWstringFromPtr(std.wstring* target, char* _Ptr)
	{
		return ConstructWstringFromPtr(target, _Ptr, PassLength(GetWideStringLength(_Ptr)));
	}

	/// <summary>
	/// Same pattern for narrow strings: GetStringLength measures up to the terminator, and the
	/// length goes to the three-argument ConstructStringFromPtr.
	/// </summary>
	internal static unsafe std.@string* ConstructStringFromPtr(std.@string* target, sbyte* _Ptr)
	{
		return ConstructStringFromPtr(target, _Ptr, PassLength(GetStringLength(_Ptr)));
	}

	/// <summary>
	/// Returns the stored value unless it equals GetNegativeOne(); in that case it returns 1 when
	/// GetNegativeOne() is 0 and 0 otherwise, so when GetNegativeOne() yields -1, a stored 5 gives
	/// 5 and a stored -1 gives 0.
	/// </summary>
	internal static unsafe int GetMetaValue(int* _Meta)
	{
		int result;

		if (*_Meta != GetNegativeOne())
		{
			result = *_Meta;
		}
		else
		{
			result = GetNegativeOne() == 0 ? 1 : 0;
		}
		return result;
	}

	/// <summary>
	/// Compares only the single character at each pointer, not whole strings.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CharsEqual(sbyte* _Left, sbyte* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// Reinitialises the sentinel node through the list's value layout and returns the same list
	/// pointer for chaining.
	/// </summary>
	internal static unsafe std.list* ResetList(std.list* container)
	{
		InitSentinel((std.list_val*)container);
		return container;
	}

	/// <summary>
	/// Reads the sentinel through the same layout that ResetList initialises.
	/// </summary>
	internal static unsafe std.list_node* GetListSentinel(std.list* container)
	{
		return GetSentinelPointer((std.list_val*)container);
	}

	/// <summary>
	/// Frees _Count elements at a fixed 40-byte stride, so 3 elements release 120 bytes; the count
	/// must match the one used when the block was allocated.
	/// </summary>
	internal static unsafe void DeallocateIg(std.ig* _Al, nlohmann.json_abi_v3_11_2.ih* _Ptr, ulong _Count)
	{
		FreeBlock(_Ptr, _Count * 40ul);
	}

	/// <summary>
	/// The Get*Self accessors return their argument unchanged.
	/// </summary>
	internal static unsafe std.ig* GetIgSelf(std.ig* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Uses a 24-byte stride: 4 elements free 96 bytes through FreeBlock.
	/// </summary>
	internal static unsafe void DeallocateIi(std.ii* _Al, NativeLinkRecord* _Ptr, ulong _Count)
	{
		FreeBlock(_Ptr, _Count * 24ul);
	}

	internal static unsafe std.ii* GetIiSelf(std.ii* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Uses a 16-byte stride: 5 elements free 80 bytes.
	/// </summary>
	internal static unsafe void DeallocateIj(std.ij* _Al, std.ik* _Ptr, ulong _Count)
	{
		FreeBlock(_Ptr, _Count * 16ul);
	}

	internal static unsafe std.ij* GetIjSelf(std.ij* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// An optional counts as engaged when its first byte is nonzero; the int, bool and string base
	/// checks below test the same byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalBaseDouble(boost.optional_detail.optional_base_double* optional)
	{
		return *(byte*)optional != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalBaseInt(boost.optional_detail.optional_base_int* optional)
	{
		return *(byte*)optional != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalBaseBool(boost.optional_detail.optional_base_bool* optional)
	{
		return *(byte*)optional != 0;
	}

	/// <summary>
	/// Gives the storage as a string pointer through ToStringPointer, without checking whether a
	/// string is present.
	/// </summary>
	internal static unsafe std.@string* GetStringFromStorage(boost.optional_detail.aligned_storage_string* storage)
	{
		return ToStringPointer(storage);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueOptionalBaseString(boost.optional_detail.optional_base_string* optional)
	{
		return *(byte*)optional != 0;
	}

	/// <summary>
	/// Plain address-preserving casts from the vector value layout to its allocator, with no
	/// checks.
	/// </summary>
	internal static unsafe std.allocator_HoleStepInfo* CastHoleStepInfoAllocatorFromVal(std.vector_val_HoleStepInfo* container)
	{
		return (std.allocator_HoleStepInfo*)container;
	}

	internal static unsafe std.allocator_HoleStepInfo* CastHoleStepInfoAllocatorFromValAlt(std.vector_val_HoleStepInfo* container)
	{
		return (std.allocator_HoleStepInfo*)container;
	}

	internal static unsafe HoleStepInfo* AllocateHoleStepInfo(std.allocator_HoleStepInfo* allocator, ulong _Count)
	{
		// The element count goes through SizeOf184ByteElements before reaching AllocateBlock,
		// matching the 184-byte stride used by DeallocateHoleStepInfo.
		return (HoleStepInfo*)AllocateBlock(SizeOf184ByteElements(_Count));
	}

	/// <summary>
	/// Releases _Count * 184 bytes, so a block of 3 elements frees 552 bytes; the count must match
	/// the one passed to AllocateHoleStepInfo.
	/// </summary>
	internal static unsafe void DeallocateHoleStepInfo(std.allocator_HoleStepInfo* allocator, HoleStepInfo* _Ptr, ulong _Count)
	{
		FreeBlock(_Ptr, _Count * 184ul);
	}

	internal static unsafe std.allocator_HoleStepFace* CastHoleStepFaceAllocatorFromVal(std.vector_val_HoleStepFace* container)
	{
		return (std.allocator_HoleStepFace*)container;
	}

	internal static unsafe std.allocator_HoleStepFace* CastHoleStepFaceAllocatorFromValAlt(std.vector_val_HoleStepFace* container)
	{
		return (std.allocator_HoleStepFace*)container;
	}

	internal static unsafe HoleStepFace* AllocateHoleStepFace(std.allocator_HoleStepFace* allocator, ulong _Count)
	{
		// Sized through SizeOf144ByteElements, matching the 144-byte stride in
		// DeallocateHoleStepFace.
		return (HoleStepFace*)AllocateBlock(SizeOf144ByteElements(_Count));
	}

	/// <summary>
	/// Releases at a 144-byte stride: 2 elements free 288 bytes, matching AllocateHoleStepFace for
	/// the same count.
	/// </summary>
	internal static unsafe void DeallocateHoleStepFace(std.allocator_HoleStepFace* allocator, HoleStepFace* _Ptr, ulong _Count)
	{
		FreeBlock(_Ptr, _Count * 144ul);
	}

	internal static unsafe std.allocator_EdgeInfo* CastEdgeInfoAllocatorFromVal(std.vector_val_EdgeInfo* container)
	{
		return (std.allocator_EdgeInfo*)container;
	}

	/// <summary>
	/// Reaches the allocator through AsEdgeInfoAllocatorPointer rather than the cast helper, still
	/// from the container's start address.
	/// </summary>
	internal static unsafe std.allocator_EdgeInfo* GetEdgeInfoAllocatorFromVectorAlt(std.vector_EdgeInfo* container)
	{
		return AsEdgeInfoAllocatorPointer((std.vector_val_EdgeInfo*)container);
	}

	/// <summary>
	/// Frees edge records at a 312-byte stride: 2 elements release 624 bytes.
	/// </summary>
	internal static unsafe void DeallocateEdgeInfo(std.allocator_EdgeInfo* allocator, EdgeInfo* _Ptr, ulong _Count)
	{
		FreeBlock(_Ptr, _Count * 312ul);
	}

	/// <summary>
	/// Both TpOpGeometry casts reinterpret the vector value layout as its allocator at the same
	/// address.
	/// </summary>
	internal static unsafe std.allocator_TpOpGeometry* CastTpOpGeometryAllocatorFromVal(std.vector_val_TpOpGeometry* container)
	{
		return (std.allocator_TpOpGeometry*)container;
	}

	internal static unsafe std.allocator_TpOpGeometry* CastTpOpGeometryAllocatorFromValAlt(std.vector_val_TpOpGeometry* container)
	{
		return (std.allocator_TpOpGeometry*)container;
	}

	internal static unsafe TpOpGeometry* AllocateTpOpGeometry(std.allocator_TpOpGeometry* allocator, ulong _Count)
	{
		// Sized through SizeOf72ByteElements, so any matching release must use a 72-byte stride
		// with the same count.
		return (TpOpGeometry*)AllocateBlock(SizeOf72ByteElements(_Count));
	}
}

using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Each release step reinterprets the same address as the next type, so every type in this
	/// chain must begin with the layout of the one it forwards to. The chain ends at
	/// ReleaseHfLayer.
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

	internal static unsafe sbyte* GetSourceLocationFile(boost.source_location* location)
	{
		// Reads the first pointer-sized field of the location; the string itself is not copied.
		sbyte* file = *(sbyte**)location;
		return file;
	}

	/// <summary>
	/// Stores value in the first pointer-sized field and returns target so calls can be chained.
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
	/// Stores value in the first int-sized field and returns target for chaining.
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
	/// The tag argument is not used, and the target is returned unchanged.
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
	/// The type_info pointer lives in the index's first field; GetStlTypeInfo reads back the same
	/// field.
	/// </summary>
	internal static unsafe boost.typeindex.stl_type_index* SetStlTypeInfo(boost.typeindex.stl_type_index* index, type_info* data)
	{
		*(type_info**)index = data;
		return index;
	}

	internal static unsafe type_info* GetStlTypeInfo(boost.typeindex.stl_type_index* index)
	{
		type_info* info = *(type_info**)index;
		return info;
	}

	internal static unsafe boost._bi.list0* GetList0Self(boost._bi.list0* list)
	{
		return list;
	}

	internal static unsafe boost.et* GetEtSelf(boost.et* value)
	{
		return value;
	}

	internal static unsafe void RaiseJsonParseError(boost.property_tree.json_parser.json_parser_error* error)
	{
		ReleaseFileParserError((boost.property_tree.file_parser_error*)error);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNewlineChar(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 10)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsJsonWhitespace(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		// Accepts exactly space, tab, line feed and carriage return. Form feed and vertical tab
		// are rejected.
		switch (c)
		{
			case 32:
			case 9:
			case 10:
			case 13:
				matches = 1;
				break;
			default:
				matches = 0;
				break;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsMinusSign(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 45)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSignChar(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		// Accepts both '+' and '-', while IsMinusSign accepts only '-'.
		switch (c)
		{
			case 43:
			case 45:
				matches = 1;
				break;
			default:
				matches = 0;
				break;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDecimalPoint(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 46)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsExponentMarker(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		// Both 'e' and 'E' are accepted.
		switch (c)
		{
			case 101:
			case 69:
				matches = 1;
				break;
			default:
				matches = 0;
				break;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsZeroDigit(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 48)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDigit(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		// The byte cast keeps bytes 0x80 and above, which are negative as sbyte, out of the
		// '0'..'9' range.
		if ((byte)c >= 48 && (byte)c <= 57)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNonZeroDigit(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		// Excludes '0', which IsZeroDigit tests on its own.
		if ((byte)c >= 49 && (byte)c <= 57)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsQuoteChar(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 34)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsBackslash(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 92)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSlash(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 47)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsComma(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 44)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsOpenBracket(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 91)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCloseBracket(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 93)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsColon(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 58)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsOpenBrace(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 123)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCloseBrace(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 125)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterA(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 97)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterB(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 98)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterE(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 101)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterF(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 102)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterL(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 108)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterN(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 110)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterR(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 114)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterS(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 115)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterT(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 116)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLetterU(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int matches;
		if ((int)c == 117)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	internal static unsafe int HexDigitValue(boost.property_tree.json_parser.detail.external_ascii_superset_encoding* encoding, sbyte c)
	{
		int result;
		// Widening through byte maps non-ASCII bytes to 128..255. They fall through every range
		// and give -1 instead of a bogus digit.
		if ((byte)c >= 48 && (byte)c <= 57)
		{
			result = (byte)c - 48;
		}
		else if ((byte)c >= 65 && (byte)c <= 70)
		{
			// Uppercase example: 'F' is 70, and 70 - 65 + 10 = 15.
			result = (byte)c - 65 + 10;
		}
		else if ((byte)c >= 97 && (byte)c <= 102)
		{
			// Lowercase example: 'b' is 98, and 98 - 97 + 10 = 11.
			result = (byte)c - 97 + 10;
		}
		else
		{
			// -1 is the only result outside 0..15, and callers must test for it before using the
			// value as a digit.
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// The UTF-8 to UTF-8 encoding passes each byte through unchanged.
	/// </summary>
	internal static unsafe sbyte CopyUtf8Char(boost.property_tree.json_parser.detail.utf8_utf8_encoding* encoding, sbyte c)
	{
		sbyte result;

		result = c;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsUtf8ContinuationByte(boost.property_tree.json_parser.detail.utf8_utf8_encoding* encoding, byte c)
	{
		int matches;
		// Continuation bytes have 10 in their top two bits. For example, 0xA9 & 0xC0 = 0x80
		// matches, while 0xC3 & 0xC0 = 0xC0 does not.
		if (((byte)c & 192) == 128)
		{
			matches = 1;
		}
		else
		{
			matches = 0;
		}
		bool result = matches != 0;
		return result;
	}

	internal static unsafe sbyte EncodeUtf8Continuation(boost.property_tree.json_parser.detail.utf8_utf8_encoding* encoding, uint unmasked)
	{
		sbyte result;

		// Keeps the low six bits and sets the 10 prefix, dropping all higher bits of unmasked. For
		// example, 0xE9 gives 0x29 | 0x80 = 0xA9.
		result = (sbyte)(((byte)unmasked & 0x3F) | 0x80);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TryReadByte(sbyte* _Byte, _iobuf* _File)
	{
		bool result;
		// fgetc returns the byte as an int in 0..255, or -1 at end of file or on error. This keeps
		// a 0xFF byte distinct from failure until it is narrowed below.
		int read = fgetc(_File);
		// On failure *_Byte is left untouched, so callers must check the result before using it.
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

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TryWriteByte(sbyte _Byte, _iobuf* _File)
	{
		int succeeded;
		// fputc returns the written byte converted to unsigned char. Writing 0xFF therefore yields
		// 255 and is not mistaken for the -1 failure value.
		if (fputc(_Byte, _File) != -1)
		{
			succeeded = 1;
		}
		else
		{
			succeeded = 0;
		}
		bool result = succeeded != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TryUngetByte(sbyte* _Byte, _iobuf* _File)
	{
		int succeeded;
		// The byte is widened through byte, so 0xFF is pushed back as 255. Widening the sbyte
		// directly would give -1, which ungetc treats as EOF and refuses.
		if (ungetc((byte)(*_Byte), _File) != -1)
		{
			succeeded = 1;
		}
		else
		{
			succeeded = 0;
		}
		bool result = succeeded != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AutoAnyAlwaysFalse(boost.foreach_detail_.auto_any_base* value)
	{
		bool result;

		result = false;
		return result;
	}

	/// <summary>
	/// Writes zero through a one-byte view of the flag and always returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ClearBoolFlag(bool* flag)
	{
		*(sbyte*)flag = 0;
		bool result = false;
		return result;
	}

	/// <summary>
	/// Forwards to the string release with the same address.
	/// </summary>
	internal static unsafe void ReleasePropertyTreeFy(boost.property_tree.fy* value)
	{
		ReleaseStdFs((std.fs*)value);
	}

	internal static unsafe void ReleaseFzOptional(boost.fz* optional)
	{
		ReleaseOptionalGfValue((boost.optional_detail.gf*)optional);
	}

	internal static unsafe void ReleaseHeGeometry(TpOpGeometry* geometry)
	{
		ReleaseHe((std.he*)geometry);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueGa(boost.ga* optional)
	{
		int flag;
		if (!HasValueGa(optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	/// <summary>
	/// Reinterprets the optional as its storage and returns a pointer into it; the engaged flag is
	/// not checked here.
	/// </summary>
	internal static unsafe double* GetGaValuePointer(boost.ga* optional)
	{
		double* result = GetHjValuePointer((boost.optional_detail.hj*)optional);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueGb(boost.gb* optional)
	{
		int flag;
		if (!HasValueGb(optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	internal static unsafe int* GetGbValuePointer(boost.gb* optional)
	{
		int* result = GetHkValuePointer((boost.optional_detail.hk*)optional);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueGc(boost.gc* optional)
	{
		int flag;
		if (!HasValueGc(optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	internal static unsafe bool* GetGcValuePointer(boost.gc* optional)
	{
		bool* result = GetHlValuePointer((boost.optional_detail.hl*)optional);
		return result;
	}

	internal static unsafe void AssignToolSearch(std.fx* target, OpToolSearch* _Val)
	{
		AssignToolSearchValue(target, _Val);
	}

	/// <summary>
	/// Ignores the facet and always returns 0.
	/// </summary>
	internal static unsafe int GetZeroSize(std.gd* facet)
	{
		int result = 0;
		return result;
	}

	/// <summary>
	/// Ignores the facet and always returns 6.
	/// </summary>
	internal static unsafe int GetFixedSixValue(std.gd* facet)
	{
		int result = 6;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AlwaysFalseState(std.gd* facet)
	{
		bool result = false;
		return result;
	}

	/// <summary>
	/// Forwards all five arguments unchanged and returns the core routine's result as is.
	/// </summary>
	internal static unsafe int ConvertMbRange(std.gd* facet, _Mbstatet* _State, sbyte* _First1, sbyte* _Last1, ulong _Count)
	{
		int result = ConvertMbRangeCore(facet, _State, _First1, _Last1, _Count);
		return result;
	}

	/// <summary>
	/// Nothing is read from the range: _Mid2 is left at _First2 and the fixed status 3 is returned.
	/// </summary>
	internal static unsafe int SetMbMidPointer(std.gd* facet, _Mbstatet* _State, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
	{
		*(sbyte**)_Mid2 = _First2;
		int result = 3;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoValueFz(boost.fz* optional)
	{
		int flag;
		if (!HasValueFz(optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	internal static unsafe std.fs* GetFzValuePointer(boost.fz* optional)
	{
		std.fs* result = GetGfValuePointer((boost.optional_detail.gf*)optional);
		return result;
	}

	internal static unsafe void ReleaseOptionalGfValue(boost.optional_detail.gf* optional)
	{
		ResetOptionalGf(optional);
	}

	internal static unsafe boost.property_tree.fw.iterator* GetPropertyTreeIterator(boost.iterators.detail.gg* iterator)
	{
		boost.property_tree.fw.iterator* result;

		result = CastIteratorBaseAlt(iterator);
		return result;
	}

	internal static unsafe std.gh* GetStdGhFromIterator(boost.iterators.detail.gg* iterator)
	{
		// The element pointer passes through CopyStdGh and GetGhPointer before it is returned.
		std.gh* result = CopyStdGh(GetStdGhFromIteratorBase((boost.iterators.detail.gg*)CastIteratorBase(iterator)));
		return result;
	}

	internal static unsafe void ReleaseGj(std.gj* container)
	{
		ReleaseGjStorage(container);
	}

	internal static unsafe void ReleaseGk(std.gk* container)
	{
		ReleaseGkStorage(container);
	}

	internal static unsafe void ReleaseGl(std.gl* container)
	{
		ReleaseGlStorage(container);
	}

	internal static unsafe void AssignOperationAssign(NativeOffsetRecord* target, TpOperationAssign* _Val)
	{
		AssignOperationAssignValue(target, _Val);
	}

	internal static unsafe void AssignGeometryOp(NativeFlagRecord* target, TpOpGeometry* _Val)
	{
		AssignGeometryOpValue(target, _Val);
	}

	internal static unsafe void ReleaseGx(NativeFlagRecord* container)
	{
		ReleaseGxStorage(container);
	}

	internal static unsafe void AssignToolAssign(std.gy* target, OpToolAssign* _Val)
	{
		AssignToolAssignValue(target, _Val);
	}

	internal static unsafe void ReleaseGy(std.gy* container)
	{
		ReleaseGyStorage(container);
	}

	internal static unsafe void ReleaseGz(NativeTokenRecord* container)
	{
		ReleaseGzStorage(container);
	}

	internal static unsafe boost.exception_detail.error_info_container* GetErrorInfoContainer(boost.exception_detail.hd* holder)
	{
		// The container pointer is the holder's first field, and reading it takes no reference.
		boost.exception_detail.error_info_container* container = *(boost.exception_detail.error_info_container**)holder;
		return container;
	}

	/// <summary>
	/// The other holder's container pointer is read from its first field and shared through
	/// SetErrorInfoHolder, so both holders then refer to the same container. The holder is returned
	/// for chaining.
	/// </summary>
	internal static unsafe boost.exception_detail.hd* AssignErrorInfo(boost.exception_detail.hd* holder, boost.exception_detail.hd* other)
	{
		SetErrorInfoHolder(holder, *(boost.exception_detail.error_info_container**)other);
		boost.exception_detail.hd* result;

		result = holder;
		return result;
	}

	internal static unsafe void ReleaseErrorInfoHolder(boost.exception_detail.hd* holder)
	{
		ReleaseErrorInfoContainer(holder);
	}

	internal static unsafe boost.exception_detail.hd* ClearErrorInfoHolder(boost.exception_detail.hd* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal static unsafe void AssignHeFromInt(std.he* target, int* _Val)
	{
		AssignHeValue(target, PassIntPointer(_Val));
	}

	internal static unsafe void ReleaseHe(std.he* container)
	{
		ReleaseHeStorage(container);
	}

	internal static unsafe std.fg* ConstructFgFromChar(std.fg* target, char* _Ptr)
	{
		std.fg* result = ConstructFgFromPtr(target, _Ptr);
		return result;
	}

	internal static unsafe std.fs* ConstructFsFromChar(std.fs* target, sbyte* _Ptr)
	{
		std.fs* result = ConstructFsFromPtr(target, _Ptr);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueGa(boost.ga* optional)
	{
		int flag;
		if (HasValueHj((boost.optional_detail.hj*)optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueGb(boost.gb* optional)
	{
		int flag;
		if (HasValueHk((boost.optional_detail.hk*)optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueGc(boost.gc* optional)
	{
		int flag;
		if (HasValueHl((boost.optional_detail.hl*)optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueFz(boost.fz* optional)
	{
		int flag;
		if (HasValueGf((boost.optional_detail.gf*)optional))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	internal static unsafe void ResetOptionalGf(boost.optional_detail.gf* optional)
	{
		// The first byte of the storage is the engaged flag. The value is destroyed only when that
		// flag is set, so resetting an empty optional does nothing.
		if (*(byte*)optional != 0)
		{
			DestroyOptionalGfValue(optional);
		}
	}

	/// <summary>
	/// A plain reinterpretation of the same address; no iterator state is read or changed.
	/// </summary>
	internal static unsafe boost.property_tree.fw.iterator* CastIteratorBase(boost.iterators.detail.gg* iterator)
	{
		return (boost.property_tree.fw.iterator*)iterator;
	}

	internal static unsafe boost.property_tree.fw.iterator* CastIteratorBaseAlt(boost.iterators.detail.gg* iterator)
	{
		return (boost.property_tree.fw.iterator*)iterator;
	}

	/// <summary>
	/// Resolves the element through the cast iterator.
	/// </summary>
	internal static unsafe std.gh* GetStdGhFromIteratorBase(boost.iterators.detail.gg* iterator)
	{
		return GetIteratorValue(CastIteratorBase(iterator));
	}

	internal static unsafe std.gh* CopyStdGh(std.gh* value)
	{
		return GetGhPointer(value);
	}

	internal static unsafe std.hn* GetStdHnFromGj(std.gj* container)
	{
		return CastStdHnFromIo((std.io*)container);
	}

	internal static unsafe std.hn* GetStdHnFromGjAlt(std.gj* container)
	{
		return CastStdHnFromIoAlt((std.io*)container);
	}

	/// <summary>
	/// _Al is ignored and the target is returned unchanged, the same as in the other allocator
	/// assigns below.
	/// </summary>
	internal static unsafe std.hn* AssignHnAllocator(std.hn* allocator, std.hn* _Al)
	{
		std.hn* result = allocator;
		return result;
	}

	internal static unsafe std.ho* GetStdHoFromGk(std.gk* container)
	{
		return CastStdHoFromIp((std.ip*)container);
	}

	internal static unsafe std.ho* GetStdHoFromGkAlt(std.gk* container)
	{
		return CastStdHoFromIpAlt((std.ip*)container);
	}

	internal static unsafe std.ho* AssignHoAllocator(std.ho* allocator, std.ho* _Al)
	{
		std.ho* result = allocator;
		return result;
	}

	internal static unsafe std.hp* GetStdHpFromGl(std.gl* container)
	{
		return CastStdHpFromIq((std.iq*)container);
	}

	internal static unsafe std.hp* AssignHpAllocator(std.hp* allocator, std.hp* _Al)
	{
		std.hp* result = allocator;
		return result;
	}

	internal static unsafe std.hx* GetStdHxFromGx(NativeFlagRecord* container)
	{
		return CastStdHxFromIy((std.iy*)container);
	}

	internal static unsafe std.hx* GetStdHxFromGxAlt(NativeFlagRecord* container)
	{
		return CastStdHxFromIyAlt((std.iy*)container);
	}

	internal static unsafe std.hy* GetStdHyFromGz(NativeTokenRecord* container)
	{
		return CastToHyPointer((std.ja*)container);
	}

	internal static unsafe std.hy* AssignHyAllocator(std.hy* allocator, std.hy* _Al)
	{
		std.hy* result = allocator;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasTagTwo(nlohmann.json_abi_v3_11_2.fv* json)
	{
		int flag;
		// Only the first byte of the json value is examined, and 2 is the only value that matches.
		if (*(byte*)json == 2)
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	/// <summary>
	/// Does nothing with the json value.
	/// </summary>
	internal static unsafe void NoOpNlohmannFv(nlohmann.json_abi_v3_11_2.fv* json)
	{
	}

	internal static unsafe void NoOpCheckParents(nlohmann.json_abi_v3_11_2.fv* json, [MarshalAs(UnmanagedType.U1)] bool check_parents)
	{
	}

	/// <summary>
	/// The reference on the current container is dropped first. Then px is stored in the holder's
	/// first field and a reference is taken on it.
	/// </summary>
	internal static unsafe void SetErrorInfoHolder(boost.exception_detail.hd* holder, boost.exception_detail.error_info_container* px)
	{
		ReleaseErrorInfoContainer(holder);
		*(boost.exception_detail.error_info_container**)holder = px;
		AddErrorInfoContainerRef(holder);
	}

	internal static unsafe std.ia* GetStdIaFromHe(std.he* container)
	{
		return AsIaPointer((std.jd*)container);
	}

	internal static unsafe sbyte* CopyStringPointer(sbyte* _Val)
	{
		sbyte* result = GetSbytePointer(_Val);
		return result;
	}

	internal static unsafe std.fg* ConstructFgFromPtr(std.fg* target, char* _Ptr)
	{
		// The length is measured on _Ptr first and passed to the overload that takes an explicit
		// length.
		std.fg* result = ConstructFgFromPtr(target, _Ptr, PassLength(GetWideStringLength(_Ptr)));
		return result;
	}

	internal static unsafe std.fs* ConstructFsFromPtr(std.fs* target, sbyte* _Ptr)
	{
		// Narrow-string counterpart of the wide constructor above; the length is measured before
		// construction.
		std.fs* result = ConstructFsFromPtr(target, _Ptr, PassLength(GetStringLength(_Ptr)));
		return result;
	}

	internal static unsafe int GetMetaValue(int* _Meta)
	{
		int result;

		if (*_Meta != GetNegativeOne())
		{
			result = *_Meta;
		}
		else
		{
			int flag;
			if (GetNegativeOne() == 0)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			result = flag;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CharsEqual(sbyte* _Left, sbyte* _Right)
	{
		int flag;
		// Compares the single characters the pointers address, not whole strings.
		if ((int)(*_Left) == (int)(*_Right))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = flag != 0;
		return result;
	}

	/// <summary>
	/// Re-initialises the sentinel in place and returns the same container.
	/// </summary>
	internal static unsafe std.ic* ResetStdIc(std.ic* container)
	{
		InitSentinel((std.ez*)container);
		std.ic* result;

		result = container;
		return result;
	}

	/// <summary>
	/// Reads the sentinel through the same layout that ResetStdIc initialises.
	/// </summary>
	internal static unsafe std.ie* GetStdIeFromIc(std.ic* container)
	{
		return GetSentinelPointer((std.ez*)container);
	}

	/// <summary>
	/// The byte count is _Count * 40, so _Count must match the element count the block was
	/// allocated with.
	/// </summary>
	internal static unsafe void DeallocateIg(std.ig* _Al, nlohmann.json_abi_v3_11_2.ih* _Ptr, ulong _Count)
	{
		FreeBlock((void*)_Ptr, _Count * 40ul);
	}

	internal static unsafe std.ig* GetIgSelf(std.ig* allocator)
	{
		std.ig* result;

		result = allocator;
		return result;
	}

	internal static unsafe void DeallocateIi(std.ii* _Al, NativeLinkRecord* _Ptr, ulong _Count)
	{
		// Uses 24 bytes per NativeLinkRecord; for example, 10 records free 240 bytes.
		FreeBlock((void*)_Ptr, _Count * 24ul);
	}

	internal static unsafe std.ii* GetIiSelf(std.ii* allocator)
	{
		std.ii* result;

		result = allocator;
		return result;
	}

	internal static unsafe void DeallocateIj(std.ij* _Al, std.ik* _Ptr, ulong _Count)
	{
		// Uses 16 bytes per element; for example, 5 elements free 80 bytes.
		FreeBlock((void*)_Ptr, _Count * 16ul);
	}

	internal static unsafe std.ij* GetIjSelf(std.ij* allocator)
	{
		std.ij* result;

		result = allocator;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueHj(boost.optional_detail.hj* optional)
	{
		// Any nonzero first byte counts as engaged.
		return *(byte*)optional != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueHk(boost.optional_detail.hk* optional)
	{
		return *(byte*)optional != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueHl(boost.optional_detail.hl* optional)
	{
		return *(byte*)optional != 0;
	}

	internal static unsafe std.fs* GetStdFsFromIl(boost.optional_detail.il* storage)
	{
		// Returns the stored string pointer; the engaged flag is not checked here.
		return ToStringPointer(storage);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueGf(boost.optional_detail.gf* optional)
	{
		// Same flag-byte test as the other optional storages.
		return *(byte*)optional != 0;
	}

	internal static unsafe std.hn* CastStdHnFromIo(std.io* container)
	{
		return (std.hn*)container;
	}

	internal static unsafe std.hn* CastStdHnFromIoAlt(std.io* container)
	{
		return (std.hn*)container;
	}

	internal static unsafe HoleStepInfo* AllocateHoleStepInfo(std.hn* allocator, ulong _Count)
	{
		// The element count goes through MaxElementsFor184Bytes before reaching AllocateBlock,
		// matching the 184-byte stride used by DeallocateHoleStepInfo.
		return (HoleStepInfo*)AllocateBlock(MaxElementsFor184Bytes(_Count));
	}

	internal static unsafe void DeallocateHoleStepInfo(std.hn* allocator, HoleStepInfo* _Ptr, ulong _Count)
	{
		// Uses 184 bytes per HoleStepInfo; for example, 3 steps free 552 bytes. The count must be
		// the one passed to AllocateHoleStepInfo.
		FreeBlock((void*)_Ptr, _Count * 184ul);
	}

	internal static unsafe std.ho* CastStdHoFromIp(std.ip* container)
	{
		return (std.ho*)container;
	}

	internal static unsafe std.ho* CastStdHoFromIpAlt(std.ip* container)
	{
		return (std.ho*)container;
	}

	internal static unsafe HoleStepFace* AllocateHoleStepFace(std.ho* allocator, ulong _Count)
	{
		// Sized through MaxElementsFor144Bytes, matching the 144-byte stride in
		// DeallocateHoleStepFace.
		return (HoleStepFace*)AllocateBlock(MaxElementsFor144Bytes(_Count));
	}

	internal static unsafe void DeallocateHoleStepFace(std.ho* allocator, HoleStepFace* _Ptr, ulong _Count)
	{
		// Uses 144 bytes per HoleStepFace; for example, 4 faces free 576 bytes.
		FreeBlock((void*)_Ptr, _Count * 144ul);
	}

	internal static unsafe std.hp* CastStdHpFromIq(std.iq* container)
	{
		return (std.hp*)container;
	}

	internal static unsafe std.hp* GetStdHpFromGlAlt(std.gl* container)
	{
		return AsHpPointer((std.iq*)container);
	}

	internal static unsafe void DeallocateEdgeInfo(std.hp* allocator, EdgeInfo* _Ptr, ulong _Count)
	{
		// Uses 312 bytes per EdgeInfo; for example, 2 edges free 624 bytes.
		FreeBlock((void*)_Ptr, _Count * 312ul);
	}

	internal static unsafe std.hx* CastStdHxFromIy(std.iy* container)
	{
		return (std.hx*)container;
	}

	internal static unsafe std.hx* CastStdHxFromIyAlt(std.iy* container)
	{
		return (std.hx*)container;
	}

	internal static unsafe TpOpGeometry* AllocateTpOpGeometry(std.hx* allocator, ulong _Count)
	{
		// Sized through MaxElementsFor72Bytes, so any matching release must use a 72-byte stride
		// with the same count.
		return (TpOpGeometry*)AllocateBlock(MaxElementsFor72Bytes(_Count));
	}
}

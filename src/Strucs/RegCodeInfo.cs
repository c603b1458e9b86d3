/*
 * Value type bundling six public 16-bit fields, with no behaviour.
 */
using System;

namespace QuabeLix.LiveUpdate.Strucs
{
	public struct RegCodeInfo
	{
		public Int16 Status;
		public UInt16 OptionsEn;
		public Int16 numOfWeeks;
		public Int16 maxVersionNum;
		public UInt16 SpecialEn;
		public UInt16 Collections;
	}
}

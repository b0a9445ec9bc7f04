/*
 * Describes an array type in the lite structural model as a fixed pair of element type and rank,
 * reported as a type declaration and shown with the class icon.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteArrayTypeElement : LiteTypeElement, IArrayTypeElement
	{
		private ITypeElement _BaseType;
		private int _Rank;

		public LiteArrayTypeElement(ITypeElement baseType, int rank)
		{
			_BaseType = baseType;
			_Rank = rank;
		}


		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeDeclaration; }
		}

		public override int ImageIndex
		{
			get { return (int)ElementIcon.Class; }
		}

		public ITypeElement BaseType
		{
			get { return _BaseType; }
		}

		public int Rank
		{
			get { return _Rank; }
		}
	}
}

using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A statement whose body is a block of statements (its nodes).
	/// </summary>
	[Serializable]
	public abstract class ParentingStatement : DelimiterCapableBlock
	{
		/// <summary>
		/// Takes the statement's head up to its block; the statement becomes the context its
		/// body is parsed into.
		/// </summary>
		public override void Parse(ParseData data)
		{
			base.Parse(data);
			if (data == null)
				return;
			if (data.CurrentTokenMatches(Token.OPEN_BRACE))
			{
				HasDelimitedBlock = true;
				data.Dequeue();
			}
			if (data.Parser != null)
				data.SetContext(this);
		}
	}

	/// <summary>
	/// A statement with a body that may be a single statement without a block.
	/// </summary>
	[Serializable]
	public abstract class ParentToSingleStatement : ParentingStatement
	{
	}

	/// <summary>
	/// AddHandler and RemoveHandler (Basic): Expression is the event, AddressExpression the
	/// handler.
	/// </summary>
	[Serializable]
	public abstract class HandlerStatement : Statement
	{
		Expression _Expression;
		Expression _AddressExpression;

		protected HandlerStatement()
		{
		}
		protected HandlerStatement(Expression expression, Expression address)
		{
			Expression = expression;
			AddressExpression = address;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public Expression AddressExpression
		{
			get { return _AddressExpression; }
			set { SetDetail(ref _AddressExpression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
			else if (oldNode == _AddressExpression)
				_AddressExpression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			HandlerStatement handler = source as HandlerStatement;
			if (handler == null)
				return;
			_Expression = MapClonedChild(handler, handler._Expression);
			_AddressExpression = MapClonedChild(handler, handler._AddressExpression);
		}
	}

	[Serializable]
	public class AddHandler : HandlerStatement
	{
		public AddHandler()
		{
		}
		public AddHandler(Expression expression, Expression address) : base(expression, address)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AddHandler; } }
		public override string ToString()
		{
			return "AddHandler";
		}
	}
}

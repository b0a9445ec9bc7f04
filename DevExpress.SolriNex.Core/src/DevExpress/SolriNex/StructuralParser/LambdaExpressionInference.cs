/*
 * Infers the expected type of a lambda or anonymous method from the syntax around it, and binds
 * its parameters to types. Resolve asks GetTypeFromExpressionContext for a context type. That
 * method tries, in order, an initializer or assignment target, a return position, a type cast and
 * a call argument, and the first non-null result wins. The context is then mapped to a delegate,
 * and the delegate's types fill a LambdaInferenceResult keyed by parameter name. Return-position
 * lookup calls Resolve again on an enclosing lambda, so inference recurses outward through nested
 * lambdas.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Holds no state, so one instance can be reused for any number of Resolve calls.
	/// </summary>
	public class LambdaExpressionInference {
		public LambdaExpressionInference() {
		}

		#region Private methods

		/// <summary>
		/// Climbs past any parenthesized wrappers and returns the first ancestor that is not one.
		/// The out child is the outermost wrapper, or the expression itself if there is none. For x
		/// written as ((x)) inside a field initializer, child is the outer parentheses and the
		/// result is the field. Callers compare child with a slot of the parent, so that only an
		/// expression actually sitting in that slot counts.
		/// </summary>
		private IElement GetExpressionTopParent(IExpression expression, out IElement child) {
			child = null;
			if (expression == null) {
				return null;
			}

			child = expression;

			IElement parent = expression.Parent;
			while (parent is IParenthesizedExpression) {
				child = parent;
				parent = parent.Parent;
			}
			return parent;
		}

		/// <summary>
		/// Returns the nearest ancestor matching any of the given types, or null. The visited table
		/// ends the walk if the Parent chain ever revisits an element, so a cyclic chain cannot
		/// loop forever.
		/// </summary>
		private IElement GetParent(IElement element, params Type[] types) {
			if (element == null) {
				return null;
			}

			ElementTypeFilter filter = new ElementTypeFilter(types);
			Hashtable visited = new Hashtable();
			for (IElement scan = element.Parent; scan != null; scan = scan.Parent) {
				if (visited.ContainsKey(scan)) {
					break;
				}
				if (filter.Apply(scan)) {
					return scan;
				}
				visited.Add(scan, scan);
			}
			return null;
		}

		private IElement GetDeclaration(IElement element) {
			if (element == null) {
				return null;
			}

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return resolver.FindFirstElementDeclaration(element);
		}

		/// <summary>
		/// Covers five kinds of parent: field, event, local declaration, right side of an
		/// assignment and member initializer. The first three return the declared type of the slot
		/// directly. An assignment uses the type of whatever declaration the left side resolves to.
		/// A member initializer uses the type of the initializer's own declaration, and that branch
		/// does not compare child with a slot.
		/// </summary>
		private ITypeReferenceExpression GetInitializationContext(IExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			IFieldElement fieldExpr = parent as IFieldElement;
			if (fieldExpr != null && fieldExpr.Expression == child) {
				return fieldExpr.Type;
			}
			IEventElement eventExpr = parent as IEventElement;
			if (eventExpr != null && eventExpr.Initializer == child) {
				return eventExpr.Type;
			}
			IVariableDeclarationStatement varDecl = parent as IVariableDeclarationStatement;
			if (varDecl != null && varDecl.Expression == child) {
				return varDecl.Type;
			}
			IAssignmentStatement assignment = parent as IAssignmentStatement;
			if (assignment != null && assignment.Expression == child) {
				IExpression left = assignment.LeftSide;
				IElement declaration = GetDeclaration(left);
				IHasType hasType = declaration as IHasType;
				if (hasType != null) {
					return hasType.Type;
				}
			}

			IMemberInitializerExpression initializer = parent as IMemberInitializerExpression;
			if (initializer != null) {
				IElement declaration = GetDeclaration(initializer);
				IHasType hasType = declaration as IHasType;
				if (hasType != null) {
					return hasType.Type;
				}
			}

			return null;
		}

		/// <summary>
		/// Expects a non-null expression, which the public entry point checks. It looks only at the
		/// direct parent, so a parenthesized return value is not recognized here.
		/// </summary>
		private ITypeReferenceExpression GetReturnContext(IExpression expression) {
			IReturnStatement retStatement = expression.Parent as IReturnStatement;
			if (retStatement != null && retStatement.Expression == expression) {
				// A return inside a lambda returns from that lambda rather than from the member,
				// so the nearest enclosing anonymous method is resolved first and its return type
				// is used.
				IAnonymousMethodExpression nestedLambda = GetParent(retStatement, typeof(IAnonymousMethodExpression)) as IAnonymousMethodExpression;
				if (nestedLambda != null) {
					LambdaInferenceResult result = Resolve(nestedLambda);
					if (result == null) {
						return null;
					}
					return result.LambdaReturnType;
				}
				IMemberElement member = retStatement.ParentMember;
				IHasType mHasType = member as IHasType;
				if (mHasType != null) {
					return mHasType.Type;
				}
			}

			// Covers an expression-bodied lambda whose body is the expression itself; the expected
			// type is that lambda's inferred return type.
			IAnonymousMethodExpression surroundingLambda = expression.Parent as IAnonymousMethodExpression;
			if (surroundingLambda != null) {
				LambdaInferenceResult result = Resolve(surroundingLambda);
				if (result == null) {
					return null;
				}
				return result.LambdaReturnType;
			}

			return null;
		}

		/// <summary>
		/// Yields the cast's target type only when the expression, after unwrapping parentheses, is
		/// the operand being cast.
		/// </summary>
		private ITypeReferenceExpression GetTypeCastContext(IExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			ITypeCastExpression typeCast = parent as ITypeCastExpression;
			if (typeCast == null) {
				return null;
			}
			if (typeCast.Target != child) {
				return null;
			}
			return typeCast.TypeReference;
		}

		/// <summary>
		/// Turns a field or local variable into the type element of its declared type, for example
		/// the delegate type behind a call through a variable. Any other declaration gives null.
		/// </summary>
		private ITypeElement GetDelegateTypeFromVariable(IElement declaration) {
			if (declaration == null) {
				return null;
			}
			if (declaration is IFieldElement || declaration is IVariableDeclarationStatement) {
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				IFieldElement fieldElement = declaration as IFieldElement;
				if (fieldElement != null) {
					return resolver.ResolveElementType(fieldElement) as ITypeElement;
				}
				IVariableDeclarationStatement value = declaration as IVariableDeclarationStatement;
				if (value != null) {
					return resolver.ResolveElementType(value) as ITypeElement;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the called member and asks TypeInferenceContext for the parameter type that
		/// matches the given argument. Creating a delegate object returns the created type
		/// directly. A variable is replaced by its resolved type so that its delegate signature is
		/// used.
		/// </summary>
		private ITypeReferenceExpression GetTypeFromCallContext(IElement element, IExpressionCollection arguments, IExpression expression) {
			if (element == null || expression == null) {
				return null;
			}
			if (arguments == null) {
				return null;
			}

			IMemberElement member = GetDeclaration(element) as IMemberElement;
			if (member == null) {
				return null;
			}

			if (member is IDelegateElement) {
				IObjectCreationExpression objectCreationExpr = element as IObjectCreationExpression;
				if (objectCreationExpr != null) {
					return objectCreationExpr.ObjectType;
				}
			}

			ITypeElement value = GetDelegateTypeFromVariable(member);
			if (value != null) {
				member = value;
			}

			IMethodElement method = member as IMethodElement;
			// Extension methods declare the extended instance as their first parameter, while the
			// call's argument list omits it. A placeholder argument is therefore prepended: for
			// list.Where(x => ...), the arguments [lambda] become [placeholder, lambda], so the
			// lambda maps to parameter index 1.
			if (method != null && method.IsExtensionMethod()) {
				LiteExpressionCollection argExpressions = new LiteExpressionCollection();
				LitePrimitiveExpression fakeArg = new LitePrimitiveExpression(PrimitiveType.Unknown);
				argExpressions.Add(fakeArg);
				if (arguments != null) {
					argExpressions.AddRange(arguments);
				}
				arguments = argExpressions;
			}

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			TypeInferenceContext context = new TypeInferenceContext(resolver, member, arguments);
			ITypeReferenceExpression result = context.GetParameterTypeForArgument(expression);
			// When the bare expression is not found among the arguments, the lookup is retried
			// with its outermost parenthesized wrapper, which is what the argument list actually
			// holds.
			if (result == null) {
				IElement child;
				GetExpressionTopParent(expression, out child);
				result = context.GetParameterTypeForArgument(child as IExpression);
			}
			return result;
		}

		/// <summary>
		/// Handles calls used as expressions, calls used as statements and object creations. The
		/// argument is matched against the arguments of the top parent, so parentheses around the
		/// lambda are tolerated.
		/// </summary>
		private ITypeReferenceExpression GetExpressionCallContext(IExpression expression) {
			if (expression == null)
				return null;
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			IMethodCallExpression methodCall = parent as IMethodCallExpression;
			if (methodCall != null) {
				return GetTypeFromCallContext(methodCall, methodCall.Arguments, expression);
			}
			IMethodCallStatement methodCallStatment = parent as IMethodCallStatement;
			if (methodCallStatment != null) {
				return GetTypeFromCallContext(methodCallStatment, methodCallStatment.Arguments, expression);
			}
			IObjectCreationExpression objCreation = parent as IObjectCreationExpression;
			if (objCreation != null) {
				return GetTypeFromCallContext(objCreation, objCreation.Arguments, expression);
			}

			return null;
		}


		/// <summary>
		/// Parameters are matched to types by position. Lambda parameters beyond the available
		/// types get null, and a repeated parameter name keeps its first entry. With two parameter
		/// types and lambda (a, b, c), a and b get types 0 and 1, and c gets null.
		/// </summary>
		private LambdaInferenceResult GetLambdaTypeBindingResult(ITypeReferenceExpression lambdaType, ITypeReferenceExpression returnType, ITypeReferenceExpressionCollection parameterTypes, IAnonymousMethodExpression lambda) {
			LambdaInferenceResult result = new LambdaInferenceResult();
			if (returnType != null) {
				result.LambdaReturnType = returnType;
			}
			if (lambdaType != null) {
				result.LambdaType = lambdaType;
			}
			if (parameterTypes == null) {
				return result;
			}
			IParameterElementCollection parameters = lambda.Parameters;
			if (parameters == null) {
				return result;
			}
			Hashtable lambdaParameters = result.LambdaParameters;
			int ptypesCount = parameterTypes.Count;
			for (int i = 0, count = parameters.Count; i < count; i++) {
				ITypeReferenceExpression pType = null;
				IParameterElement parameter = parameters[i];
				if (i < ptypesCount) {
					pType = (ITypeReferenceExpression)parameterTypes[i];
				}
				if (lambdaParameters != null && lambdaParameters.ContainsKey(parameter.Name) == false) {
					lambdaParameters.Add(parameter.Name, pType);
				}
			}
			return result;
		}

		/// <summary>
		/// When no delegate can be derived from the context, the result is empty but non-null. The
		/// context becomes LambdaType, and the delegate's Type becomes LambdaReturnType.
		/// </summary>
		private LambdaInferenceResult GetLambdaTypeBindingResult(ITypeReferenceExpression context, IAnonymousMethodExpression lambda) {
			IDelegateElement delegateElement = TypeInferenceHelper.GetLambdaDelegate(context);
			if (delegateElement == null) {
				return new LambdaInferenceResult();
			}
			ITypeReferenceExpressionCollection parameterTypes = TypeInferenceHelper.GetParameterTypes(delegateElement.Parameters);
			ITypeReferenceExpression lambdaType = delegateElement.Type;
			return GetLambdaTypeBindingResult(context, lambdaType, parameterTypes, lambda);
		}
		#endregion
		#region Public methods

		public LambdaInferenceResult Resolve(IAnonymousMethodExpression lambda) {
			ITypeReferenceExpression context = GetTypeFromExpressionContext(lambda);
			return GetLambdaTypeBindingResult(context, lambda);
		}

		/// <summary>
		/// The order of the checks decides which context wins when more than one could match. A
		/// null expression, or one that matches no context, gives null.
		/// </summary>
		public ITypeReferenceExpression GetTypeFromExpressionContext(IExpression expression) {
			if (expression == null) {
				return null;
			}

			ITypeReferenceExpression context = GetInitializationContext(expression);
			if (context != null) {
				return context;
			}

			context = GetReturnContext(expression);
			if (context != null) {
				return context;
			}

			context = GetTypeCastContext(expression);
			if (context != null) {
				return context;
			}

			context = GetExpressionCallContext(expression);
			if (context != null) {
				return context;
			}
			return null;

		}
		#endregion
	}

	/// <summary>
	/// LambdaParameters is created in the constructor and has no setter, so it is never null. Its
	/// keys are parameter names and its values are type references, which may be null.
	/// </summary>
	public class LambdaInferenceResult {
		private Hashtable _LambdaParameters;
		private ITypeReferenceExpression _LambdaReturnType;
		private ITypeReferenceExpression _LambdaType;
		public LambdaInferenceResult() {
			_LambdaParameters = new Hashtable();
		}
		public ITypeReferenceExpression LambdaType {
			get { return _LambdaType; }
			set { _LambdaType = value; }
		}

		public ITypeReferenceExpression LambdaReturnType {
			get { return _LambdaReturnType; }
			set { _LambdaReturnType = value; }
		}

		public Hashtable LambdaParameters {
			get { return _LambdaParameters; }
		}
	}
}

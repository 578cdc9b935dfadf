/*
 * Returns the name of the member that a lambda such as () => obj.Prop reads, looking through a
 * conversion node, and throws ArgumentException carrying the expression text for any other body.
 */
using System;
using System.Linq.Expressions;

namespace Symenex.DocumentAnalysis.Core
{
    public class Member
    {
        public static string GetName<TReturn>(Expression<Func<TReturn>> expression)
        {
            // A UnaryExpression wraps the member access when its value is converted to TReturn,
            // e.g. an int property read through an object-typed lambda.
            UnaryExpression unary = expression.Body as UnaryExpression;
            MemberExpression member = unary == null ? expression.Body as MemberExpression : unary.Operand as MemberExpression;

            if (member == null)
                throw new ArgumentException(expression.ToString());
            
            return member.Member.Name;
        }
    }
}

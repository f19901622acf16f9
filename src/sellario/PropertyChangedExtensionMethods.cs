/*
 * Sets a backing field and raises PropertyChanged in one call, taking the property name from a
 * lambda such as () => this.Name. An equal value leaves the field untouched and raises nothing,
 * and the return value tells whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace sellario
{
    /// <summary>
    /// PropertyChangedEventHandler委托的扩展类。
    /// </summary>
    public static class PropertyChangedExtensionMethods
    {
        /// <summary>
        /// 改变属性值并且发送属性变更事件。
        /// </summary>
        /// <typeparam name="T">属性值类型。</typeparam>
        /// <param name="handler">PropertyChangedEventHandler委托。</param>
        /// <param name="field">属性文段。</param>
        /// <param name="value">属性值。</param>
        /// <param name="memberExpression">属性名之类的额外信息。</param>
        /// <returns>若属性有变则返回true，否则返回false。</returns>
        public static bool ChangeAndNotify<T>(this PropertyChangedEventHandler handler, ref T field, T value, Expression<Func<T>> memberExpression)
        {
            if (memberExpression == null)
            {
                throw new ArgumentNullException("memberExpression");
            }
            // Only a member-access lambda passes; one returning a constant or a method call throws
            // ArgumentException.
            var body = memberExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("Lambda must return a property.");
            }
            // EqualityComparer<T>.Default decides equality, so an overridden Equals applies, and
            // null equals null.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            // The field is written before the event fires, so handlers read the new value.
            field = value;
            // A sender is found only when the member's owner is a constant, as with this. For a
            // captured local, the field still changes and true is returned, but no event fires.
            var constantExpression = body.Expression as ConstantExpression;
            if (constantExpression != null)
            {
                var lambda = Expression.Lambda(constantExpression, new ParameterExpression[0]);
                Delegate constantExpressionValue = lambda.Compile();
                object instance = constantExpressionValue.DynamicInvoke(new object[0]);
                if (handler != null)
                {
                    handler(instance, new PropertyChangedEventArgs(body.Member.Name));
                }
            }
            return true;
        }
    }
}

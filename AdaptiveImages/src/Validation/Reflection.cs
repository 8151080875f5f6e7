using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using AdaptiveImages.Core;

namespace AdaptiveImages.Validation;

/// <summary>
/// Extension methods for reflection
/// </summary>
internal static class Reflection
{
    /// <summary>
    /// Gets the property.
    /// </summary>
    /// <typeparam name="TSource">The type of the source.</typeparam>
    /// <typeparam name="TProperty">The type of the property.</typeparam>
    /// <param name="source">The source.</param>
    /// <param name="propertyLambda">The property lambda.</param>
    /// <returns>A PropertyInfo for the given expression.</returns>
    /// <exception cref="System.ArgumentException">Expression '{propertyLambda}' refers to a method, not a property.</exception>
    internal static PropertyInfo GetPropertyInfo<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> propertyLambda)
    {
        // TSource is the static type from the call site, so a property declared on a subtype of
        // TSource is rejected below, even when the runtime object has it.
        var type = typeof(TSource);

        // Only a direct member access such as x => x.Prop passes; a lambda whose body is a method
        // call, or a conversion wrapping the member, fails here.
        if (propertyLambda.Body is not MemberExpression member)
        {
            throw new ArgumentException($"Expression '{propertyLambda}' refers to a method, not a property.");
        }

        if (member.Member is not PropertyInfo propInfo)
        {
            throw new ArgumentException($"Expression '{propertyLambda}' refers to a field, not a property.");
        }

        if (propInfo.ReflectedType == null)
        {
            throw new AdaptiveImagesException("Unable to determine property type");
        }

        // Allows a property reflected from a base class of TSource, but not one from a derived
        // class or from a nested member chain such as x => x.A.B.
        if (type != propInfo.ReflectedType && !type.IsSubclassOf(propInfo.ReflectedType))
        {
            throw new ArgumentException($"Expression '{propertyLambda}' refers to a property that is not from type {type}.");
        }

        return propInfo;
    }

    /// <summary>
    /// Gets the members.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <param name="func">The function.</param>
    internal static IEnumerable<MemberInfo> GetMembers<T, U>(Expression<Func<T, U>> func)
    {
        // Walks an expression like x => x.A.B.C from the outside in, yielding C, then B, then A;
        // it stops at the parameter or at any non-member node, so a method call in the chain ends
        // the sequence early.
        var memberExp = func.Body as MemberExpression;
        while (memberExp != null)
        {
            yield return memberExp.Member;
            memberExp = memberExp.Expression as MemberExpression;
        }
    }

    /// <summary>
    /// Gets the property values.
    /// </summary>
    /// <param name="root">The root.</param>
    /// <param name="properties">The properties.</param>
    /// <exception cref="AdaptiveImagesException">Value may not be null</exception>
    internal static object[] GetPropertyValues(this object root, IEnumerable<PropertyInfo> properties)
    {
        // The properties are expected innermost first, as GetMembers yields them, so they are read
        // in reverse: for C, B, A the values read are root.A, then A.B, then B.C.
        var values = new List<object>();
        var allProperties = properties.ToArray();
        for (var i = 0; i < allProperties.Length; i++)
        {
            var prop = allProperties[allProperties.Length - 1 - i];

            // The first property read applies to root; each later one applies to the value read
            // just before it.
            if (!values.Any())
            {
                var rootValue = prop.GetValue(root);
                // A null anywhere in the chain throws rather than returning a partial array.
                if (rootValue == null)
                {
                    throw new AdaptiveImagesException("Value may not be null");
                }
                values.Add(rootValue);
            }
            else
            {
                var val = prop.GetValue(values.Last());
                if (val == null)
                {
                    throw new AdaptiveImagesException("Value may not be null");
                }
                values.Add(val);
            }
        }

        // Reversed so the values line up index for index with the properties passed in, innermost
        // value first.
        values.Reverse();
        return values.ToArray();
    }

    /// <summary>
    /// True when target is source or can be assigned from it.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="source">The source.</param>
    internal static bool EqualOrAssignableFrom(this Type target, Type source)
    {
        // IsAssignableFrom already returns true for identical types; the equality check only
        // short-circuits that case.
        return target == source || target.IsAssignableFrom(source);
    }

    /// <summary>
    /// True when target is source or can be assigned to it.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="source">The source.</param>
    internal static bool EqualOrAssignableTo(this Type target, Type source)
    {
        // Same test with the direction swapped: true when target can be assigned to source.
        return target == source || source.IsAssignableFrom(target);
    }
}

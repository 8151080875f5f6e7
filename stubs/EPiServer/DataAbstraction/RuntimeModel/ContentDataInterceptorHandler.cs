// Plain stand-in for the CMS API (not the real product): getters and setters that replace a property type's Value.
using System.Collections.Concurrent;
using EPiServer.Core;

namespace EPiServer.DataAbstraction.RuntimeModel;

/// <summary>
/// Registered once in DI. PropertyBlock&lt;T&gt;.Value calls the getter and setter registered here
/// for its exact property type; a later registration for the same type replaces the earlier one.
/// </summary>
public class ContentDataInterceptorHandler
{
    private readonly ConcurrentDictionary<Type, (Func<PropertyData, object> Getter, Action<PropertyData, object> Setter)> _interceptors = new();

    public Registration<TProperty> For<TProperty>() where TProperty : PropertyData => new Registration<TProperty>(this);

    internal bool TryGetInterceptor(Type propertyType, out Func<PropertyData, object> getter, out Action<PropertyData, object> setter)
    {
        var found = _interceptors.TryGetValue(propertyType, out var interceptor);
        getter = interceptor.Getter;
        setter = interceptor.Setter;
        return found;
    }

    public class Registration<TProperty> where TProperty : PropertyData
    {
        private readonly ContentDataInterceptorHandler _handler;

        internal Registration(ContentDataInterceptorHandler handler)
        {
            _handler = handler;
        }

        /// <summary>Value of a TProperty is read with the getter and written with the setter.</summary>
        public void Use<TValue>(Func<TProperty, TValue> getter, Action<TProperty, object> setter)
        {
            ArgumentNullException.ThrowIfNull(getter);
            ArgumentNullException.ThrowIfNull(setter);
            _handler._interceptors[typeof(TProperty)] = (p => getter((TProperty)p), (p, v) => setter((TProperty)p, v));
        }
    }
}

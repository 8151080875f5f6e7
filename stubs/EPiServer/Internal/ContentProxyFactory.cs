// Plain stand-in for the CMS API (not the real product): makes shared blocks that are also IContent.
using System.Reflection;
using Castle.DynamicProxy;
using EPiServer.Core;

namespace EPiServer.Internal;

/// <summary>
/// A class proxy of a content type that does not implement IContent itself (a block type), with
/// IContent added. Only the IContent members are implemented by the proxy; they read and write the
/// identity fields that ContentData holds, so CreateWritableClone copies them. All other members are
/// the block type's own.
/// </summary>
internal static class ContentProxyFactory
{
    private static readonly ProxyGenerator Generator = new();
    private static readonly ProxyGenerationOptions Options = new(new InterfaceMembersOnly());
    private static readonly IInterceptor[] Interceptors = { new IdentityInterceptor() };

    public static ContentData Create(Type modelType) =>
        (ContentData)Generator.CreateClassProxy(modelType, new[] { typeof(IContent) }, Options, Interceptors);

    private sealed class InterfaceMembersOnly : IProxyGenerationHook
    {
        public void MethodsInspected()
        {
        }

        public void NonProxyableMemberNotification(Type type, MemberInfo memberInfo)
        {
        }

        public bool ShouldInterceptMethod(Type type, MethodInfo methodInfo) => methodInfo.DeclaringType!.IsInterface;
    }

    private sealed class IdentityInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            var content = (ContentData)invocation.Proxy;
            var value = invocation.Arguments.Length > 0 ? invocation.Arguments[0] : null;
            switch (invocation.Method.Name)
            {
                case "get_Property": invocation.ReturnValue = content.Property; break;
                case "get_Name": invocation.ReturnValue = content.ContentName; break;
                case "set_Name": content.ContentName = (string)value; break;
                case "get_ContentLink": invocation.ReturnValue = content.ContentLinkValue; break;
                case "set_ContentLink": content.ContentLinkValue = (ContentReference)value ?? ContentReference.EmptyReference; break;
                case "get_ContentGuid": invocation.ReturnValue = content.ContentGuidValue; break;
                case "set_ContentGuid": content.ContentGuidValue = (Guid)value!; break;
                case "get_ContentTypeID": invocation.ReturnValue = content.ContentTypeIdValue; break;
                case "set_ContentTypeID": content.ContentTypeIdValue = (int)value!; break;
                case "get_ParentLink": invocation.ReturnValue = content.ParentLinkValue; break;
                case "set_ParentLink": content.ParentLinkValue = (ContentReference)value ?? ContentReference.EmptyReference; break;
                default: throw new NotSupportedException($"{invocation.Method.Name} is not supported on a shared block");
            }
        }
    }
}

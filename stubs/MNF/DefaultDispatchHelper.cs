// Stand-in for the MNF networking library: packets handed to their handlers by message id.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace MNF
{
    /// <summary>What TcpHelper hands each packet (id and JSON body) to.</summary>
    public abstract class DispatchHelper
    {
        internal abstract int Dispatch(SessionBase session, int id, string body);
    }

    /// <summary>
    /// For each value N of TEnum, the packet with id (int)N carries a TDefine.PACK_N as JSON and goes to
    /// this dispatcher's method onN(TSession, object).
    /// </summary>
    public class DefaultDispatchHelper<TSession, TDefine, TEnum> : DispatchHelper where TSession : SessionBase where TEnum : Enum
    {
        private readonly Dictionary<int, (MethodInfo handler, Type message)> handlers = new Dictionary<int, (MethodInfo, Type)>();

        public DefaultDispatchHelper()
        {
            foreach (TEnum value in Enum.GetValues(typeof(TEnum)))
            {
                var handler = GetType().GetMethod("on" + value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(TSession), typeof(object) });
                handlers[Convert.ToInt32(value)] = (handler, typeof(TDefine).GetNestedType("PACK_" + value));
            }
        }

        internal override int Dispatch(SessionBase session, int id, string body)
        {
            if (!handlers.TryGetValue(id, out var entry))
            {
                LogManager.Instance.Write("{0} : unknown message id {1}", session, id);
                return -1;
            }
            var message = JsonConvert.DeserializeObject(body, entry.message);
            return (int)entry.handler.Invoke(this, BindingFlags.DoNotWrapExceptions, null, new[] { session, message }, null);
        }
    }
}

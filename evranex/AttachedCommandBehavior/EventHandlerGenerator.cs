/*
 * Builds at runtime a delegate of any void-returning event handler type, bound to an invoker
 * object, that packs the event's arguments into an object array and hands that array and the
 * invoker to a given method. A DynamicMethod takes the invoker as a hidden first parameter, and
 * binding it in CreateDelegate leaves exactly the event's own signature.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace AttachedCommandBehavior
{
    public static class EventHandlerGenerator
    {
        public static Delegate CreateDelegate(Type eventHandlerType, MethodInfo methodToInvoke, object methodInvoker)
        {
            MethodInfo delegateMethod = eventHandlerType.GetMethod("Invoke");
            // The emitted body returns nothing, so handler types with a return value get null
            // instead of a delegate.
            if (delegateMethod.ReturnParameter.ParameterType != typeof(void))
                return null;

            ParameterInfo[] parameters = delegateMethod.GetParameters();

            // Slot 0 holds the invoker's type so CreateDelegate can bind methodInvoker to it; for
            // EventHandler the list becomes [invoker type, object, EventArgs].
            Type[] paramtypes = new Type[parameters.Length + 1];

            paramtypes[0] = methodInvoker.GetType();
            for (int i = 0; i < parameters.Length; ++i)
                paramtypes[i + 1] = parameters[i].ParameterType;

            DynamicMethod dynamicMethod = new DynamicMethod("", null, paramtypes, typeof(EventHandlerGenerator));
            ILGenerator ilGenerator = dynamicMethod.GetILGenerator();

            LocalBuilder paramArray = ilGenerator.DeclareLocal(typeof(object[]));
            // The array has one extra slot: index 0 stays null and event argument i is stored at
            // index i.
            ilGenerator.Emit(OpCodes.Ldc_I4, parameters.Length + 1);
            ilGenerator.Emit(OpCodes.Newarr, typeof(object));
            ilGenerator.Emit(OpCodes.Stloc, paramArray);


            for (int i = 1; i < parameters.Length + 1; i++)
            {
                ilGenerator.Emit(OpCodes.Ldloc, paramArray);
                ilGenerator.Emit(OpCodes.Ldc_I4, i);
                ilGenerator.Emit(OpCodes.Ldarg, i);
                ilGenerator.Emit(OpCodes.Stelem_Ref);
            }

            // Pushes the array first and the invoker second, so methodToInvoke receives them in
            // that order; its return value is discarded by the Pop.
            ilGenerator.Emit(OpCodes.Ldloc, paramArray);
            ilGenerator.Emit(OpCodes.Ldarg_0);
            ilGenerator.EmitCall(OpCodes.Call, methodToInvoke, null);
            ilGenerator.Emit(OpCodes.Pop);

            ilGenerator.Emit(OpCodes.Ret);
            return dynamicMethod.CreateDelegate(eventHandlerType, methodInvoker);
        }
    }
}

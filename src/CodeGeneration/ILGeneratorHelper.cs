/*
 * Extension methods on ILGenerator that emit recurring IL patterns: loading a local and returning
 * it, advancing and reading an IEnumerator<byte> held in a local, comparing a local to zero, and
 * structured branches. The condition callbacks must leave one value on the stack, which the branch
 * helpers consume.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Mivolin.Thumbnails.CodeGeneration;

internal static class ILGeneratorHelper
{
    public static void Return(this ILGenerator il, LocalBuilder lbToReturn)
    {
        il.Emit(OpCodes.Ldloc, lbToReturn);
        il.Emit(OpCodes.Ret);
    }
    public static void EnumeratorMoveNext(this ILGenerator il, LocalBuilder lbEnumerator)
    {   
        il.Emit(OpCodes.Ldloc, lbEnumerator);
        // MoveNext's bool result is popped so the stack stays balanced; the emitted code never
        // branches on it.
        il.EmitCall(OpCodes.Callvirt, typeof(System.Collections.IEnumerator).GetMethod(nameof(System.Collections.IEnumerator.MoveNext)), null);
        il.Emit(OpCodes.Pop);
    }
    public static void EnumeratorCurrent(this ILGenerator il, LocalBuilder lbEnumerator, LocalBuilder lbReturnVariable)
    {
        il.Emit(OpCodes.Ldloc, lbEnumerator);
        il.EmitCall(OpCodes.Callvirt, typeof(IEnumerator<byte>).GetProperty(nameof(IEnumerator<byte>.Current))!.GetGetMethod(), null);
        il.Emit(OpCodes.Stloc, lbReturnVariable);
    }

    public static void IfNot(this ILGenerator il, Action<ILGenerator> condition, Action<ILGenerator> expression)
    {
        Label label = il.DefineLabel();

        condition(il);
        // Short-form branch: the IL emitted by expression must fit within a signed one-byte
        // offset.
        il.Emit(OpCodes.Brtrue_S, label);
        expression(il);
        il.MarkLabel(label);
    }

    public static void IfElse(this ILGenerator il, Action<ILGenerator> condition, Action<ILGenerator> expression, Action<ILGenerator> elseExpression)
    {
        Label labelTrue = il.DefineLabel();
        Label labelEnd = il.DefineLabel();

        condition(il);
        il.Emit(OpCodes.Brtrue_S, labelTrue);
        elseExpression(il);
        il.Emit(OpCodes.Br_S, labelEnd);
        il.MarkLabel(labelTrue);
        expression(il);
        il.MarkLabel(labelEnd);
    }

    /// <summary>
    /// Leaves 1 on the stack when the local equals zero and 0 otherwise, ready for IfNot or IfElse.
    /// </summary>
    public static void IsZeroNumber(this ILGenerator il, LocalBuilder lbNumber)
    {
        il.Emit(OpCodes.Ldloc, lbNumber);
        il.Emit(OpCodes.Ldc_I4_0);
        il.Emit(OpCodes.Ceq);
    }
}

/*
 * Renders Login's four MTextField inputs for a caller that cannot name the field's value type.
 * Each method takes the bound value as a TValue argument, so C# infers TValue from it, and the
 * ValueChanged callback and ValueExpression passed with it must then be of that same type. A
 * method opens MTextField<TValue> at the given sequence number, adds each parameter in turn with
 * its own sequence number, and closes the component. The methods share no state and may be called
 * in any order.
 */
using System.Linq.Expressions;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

#pragma warning disable ASP0006 // the sequence numbers are the caller's, as in generated code

namespace __Blazor.SyveNo.Components.Pages.Login
{
    /// <summary>
    /// Opens Login's text fields with their value type taken from the bound value, as the Razor
    /// compiler does for a generic component.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>工号</summary>
        public static void CreateMTextField_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, string __arg4, int __seq5, bool __arg5, int __seq6, string __arg6, int __seq7, TValue __arg7, int __seq8, EventCallback<TValue> __arg8, int __seq9, Expression<Func<TValue>> __arg9)
        {
            // Everything added until CloseComponent belongs to this field, so every parameter has
            // to come after this call and before that one.
            __builder.OpenComponent<MTextField<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Dense", __arg0);
            __builder.AddComponentParameter(__seq1, "Outlined", __arg1);
            __builder.AddComponentParameter(__seq2, "Clearable", __arg2);
            __builder.AddComponentParameter(__seq3, "Label", __arg3);
            __builder.AddComponentParameter(__seq4, "Placeholder", __arg4);
            __builder.AddComponentParameter(__seq5, "PersistentPlaceholder", __arg5);
            __builder.AddComponentParameter(__seq6, "Class", __arg6);
            // Value, ValueChanged and ValueExpression together make the two-way binding: the field
            // shows Value, reports edits through ValueChanged, and uses ValueExpression to
            // identify the bound member for form validation.
            __builder.AddComponentParameter(__seq7, "Value", __arg7);
            __builder.AddComponentParameter(__seq8, "ValueChanged", __arg8);
            __builder.AddComponentParameter(__seq9, "ValueExpression", __arg9);
            // Closing ends this field's frame; without it, the frames that follow would be nested
            // inside the field.
            __builder.CloseComponent();
        }

        /// <summary>企业编号</summary>
        public static void CreateMTextField_1<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, EventCallback<TValue> __arg1, int __seq2, bool __arg2, int __seq3, bool __arg3, int __seq4, string __arg4, int __seq5, string __arg5, int __seq6, bool __arg6, int __seq7, string __arg7)
        {
            // This field is given only Value and ValueChanged, with no ValueExpression, so it
            // names no bound member for form validation.
            __builder.OpenComponent<MTextField<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            __builder.AddComponentParameter(__seq1, "ValueChanged", __arg1);
            __builder.AddComponentParameter(__seq2, "Dense", __arg2);
            __builder.AddComponentParameter(__seq3, "Outlined", __arg3);
            __builder.AddComponentParameter(__seq4, "Label", __arg4);
            __builder.AddComponentParameter(__seq5, "Placeholder", __arg5);
            __builder.AddComponentParameter(__seq6, "PersistentPlaceholder", __arg6);
            __builder.AddComponentParameter(__seq7, "Class", __arg7);
            __builder.CloseComponent();
        }

        /// <summary>密码</summary>
        public static void CreateMTextField_2<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, bool __arg4, int __seq5, string __arg5, int __seq6, bool __arg6, int __seq7, string __arg7, int __seq8, EventCallback<MouseEventArgs> __arg8, int __seq9, TValue __arg9, int __seq10, EventCallback<TValue> __arg10, int __seq11, Expression<Func<TValue>> __arg11, int __seq12, RenderFragment __arg12)
        {
            __builder.OpenComponent<MTextField<TValue>>(seq);
            // Type is the input's HTML type as a caller-supplied string, so how the typed
            // characters are shown depends on that value.
            __builder.AddComponentParameter(__seq0, "Type", __arg0);
            __builder.AddComponentParameter(__seq1, "Dense", __arg1);
            __builder.AddComponentParameter(__seq2, "Outlined", __arg2);
            __builder.AddComponentParameter(__seq3, "Label", __arg3);
            __builder.AddComponentParameter(__seq4, "PersistentPlaceholder", __arg4);
            __builder.AddComponentParameter(__seq5, "Placeholder", __arg5);
            __builder.AddComponentParameter(__seq6, "Clearable", __arg6);
            // AppendIcon draws an icon at the end of the field, and OnAppendClick runs when that
            // icon is clicked, so the two are passed together.
            __builder.AddComponentParameter(__seq7, "AppendIcon", __arg7);
            __builder.AddComponentParameter(__seq8, "OnAppendClick", __arg8);
            __builder.AddComponentParameter(__seq9, "Value", __arg9);
            __builder.AddComponentParameter(__seq10, "ValueChanged", __arg10);
            __builder.AddComponentParameter(__seq11, "ValueExpression", __arg11);
            // ChildContent is a fragment supplied by the caller and rendered inside the field.
            __builder.AddComponentParameter(__seq12, "ChildContent", __arg12);
            __builder.CloseComponent();
        }

        /// <summary>验证码</summary>
        public static void CreateMTextField_3<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, string __arg4, int __seq5, bool __arg5, int __seq6, StringBoolean? __arg6, int __seq7, Action<TextFieldNumberProperty> __arg7, int __seq8, TValue __arg8, int __seq9, EventCallback<TValue> __arg9, int __seq10, Expression<Func<TValue>> __arg10, int __seq11, RenderFragment __arg11)
        {
            __builder.OpenComponent<MTextField<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Placeholder", __arg0);
            __builder.AddComponentParameter(__seq1, "Dense", __arg1);
            __builder.AddComponentParameter(__seq2, "Outlined", __arg2);
            __builder.AddComponentParameter(__seq3, "Type", __arg3);
            __builder.AddComponentParameter(__seq4, "Label", __arg4);
            __builder.AddComponentParameter(__seq5, "PersistentPlaceholder", __arg5);
            // HideDetails is nullable, so a null argument is passed on as null rather than as
            // false.
            __builder.AddComponentParameter(__seq6, "HideDetails", __arg6);
            // NumberProps is not a value but a callback that sets up the TextFieldNumberProperty
            // it is handed.
            __builder.AddComponentParameter(__seq7, "NumberProps", __arg7);
            __builder.AddComponentParameter(__seq8, "Value", __arg8);
            __builder.AddComponentParameter(__seq9, "ValueChanged", __arg9);
            __builder.AddComponentParameter(__seq10, "ValueExpression", __arg10);
            // AppendOuterContent is a caller fragment rendered after the input, outside the field
            // itself.
            __builder.AddComponentParameter(__seq11, "AppendOuterContent", __arg11);
            __builder.CloseComponent();
        }
    }
}

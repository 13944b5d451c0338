// Stands in for MvvmCross.Binding.BindingContext: binding contexts, fluent binding sets (CreateBindingSet) and one-way bindings.
using Android.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>What a view binds to.</summary>
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
    }

    /// <summary>A binding context holding the data context (the view model).</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        public object DataContext { get; set; }
    }

    /// <summary>A view with a binding context.</summary>
    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>CreateBindingSet for views.</summary>
    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
    }

    /// <summary>Bindings described in code, applied together against the owner's data context.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<Action<object>> _bindings = new List<Action<object>>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(target);
            _bindings.Add(description.Apply);
            return description;
        }

        /// <summary>
        /// Each binding reads the data context once, when Apply runs. MvvmCross bindings follow a
        /// later change of the context's DataContext, but setting DataContext afterwards in this
        /// stub leaves the bindings on the old source.
        /// </summary>
        public void Apply() => _bindings.ForEach(apply => apply(_owner.BindingContext.DataContext));
    }

    /// <summary>One binding: a target property (For) fed from a source property path (To).</summary>
    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        private readonly TTarget _target;
        private string _targetName;
        private string _sourcePath;

        public MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            _targetName = MvxBinder.PathOf(targetPropertyPath.Body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            _sourcePath = MvxBinder.PathOf(sourcePropertyPath.Body);
            return this;
        }

        /// <summary>
        /// OneWay changes nothing in this stub, since every binding here is one-way anyway;
        /// MvvmCross sets the binding mode with it.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => this;

        internal void Apply(object source) => MvxBinder.Bind(_target, _targetName, source, _sourcePath);
    }

    /// <summary>Applies bindings: one-way property bindings that follow PropertyChanged, and Click to a command.</summary>
    internal static class MvxBinder
    {
        /// <summary>Applies an MvxBind attribute: "Target SourcePath; Click Command; ...".</summary>
        public static void Apply(View view, string bindings, object source)
        {
            foreach (var words in bindings.Split(';').Select(b => b.Trim().Split(new[] { ' ' }, 2)).Where(w => w.Length == 2))
            {
                var path = words[1].Trim();
                if (words[0] == "Click")
                {
                    view.Click += (sender, e) =>
                    {
                        if (Get(source, path) is ICommand command && command.CanExecute(null))
                        {
                            command.Execute(null);
                        }
                    };
                }
                else
                {
                    Bind(view, words[0], source, path);
                }
            }
        }

        public static void Bind(object target, string targetName, object source, string path)
        {
            var property = target.GetType().GetProperty(targetName);
            void Update()
            {
                var value = Get(source, path);
                property.SetValue(target, property.PropertyType == typeof(string) ? value?.ToString() : value);
            }
            Update();
            if (source is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += (sender, e) =>
                {
                    // Only the root source's PropertyChanged is heard, and only for the first path
                    // segment, so a change deeper in a path such as A.B is missed; MvvmCross
                    // listens at each step of the path.
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path.Split('.')[0])
                    {
                        Update();
                    }
                };
            }
        }

        public static string PathOf(Expression body)
        {
            var names = new List<string>();
            for (var member = (body as UnaryExpression)?.Operand as MemberExpression ?? body as MemberExpression; member != null; member = member.Expression as MemberExpression)
            {
                names.Insert(0, member.Member.Name);
            }
            return string.Join(".", names);
        }

        private static object Get(object source, string path)
        {
            foreach (var name in path.Split('.'))
            {
                source = source?.GetType().GetProperty(name).GetValue(source);
            }
            return source;
        }
    }
}

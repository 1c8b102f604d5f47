using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Markup extension that shows the localized text of a fixed Key, or of the key that
    ///     KeyBinding gives, and follows culture changes through the listeners.
    /// </summary>
    public class LocalizeExtension : MarkupExtension
    {
        public LocalizeExtension() { }

        public LocalizeExtension(string key) { Key = key; }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public Binding KeyBinding { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Inside a template the target is not yet an element: the extension is kept and
            // evaluated again for each element the template makes.
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target != null && target.TargetObject != null && !(target.TargetObject is DependencyObject))
                return this;

            if (KeyBinding == null)
                return new Binding("Value") { Source = new KeyLocalizationListener(Key, null) }
                    .ProvideValue(serviceProvider);

            var listener = new BindingLocalizationListener();
            var binding = new MultiBinding { Converter = new BindingLocalizationConverter() };
            binding.Bindings.Add(new Binding { Source = listener });
            binding.Bindings.Add(KeyBinding);
            var value = binding.ProvideValue(serviceProvider);
            listener.SetBinding(value as BindingExpressionBase);
            return value;
        }
    }
}

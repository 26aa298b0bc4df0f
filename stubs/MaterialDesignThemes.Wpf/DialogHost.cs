// Stand-in for MaterialDesignThemes' DialogHost, which is not served here: a dialog shown over the
// host's content, opened by Show or by IsOpen, and closed by Close, CloseDialogCommand or a session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogHost : ContentControl
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public static readonly DependencyProperty IdentifierProperty =
            DependencyProperty.Register(nameof(Identifier), typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DialogHost),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsOpenChanged));

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register(nameof(DialogContent), typeof(object), typeof(DialogHost));

        private static readonly List<DialogHost> loadedHosts = new List<DialogHost>();

        private static readonly ControlTemplate template;

        private DialogSession session;
        private TaskCompletionSource<object> result;
        private DialogClosingEventHandler closingHandler;

        static DialogHost()
        {
            // The content, disabled while IsOpen, and over it a shaded layer that shows the dialog.
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter), "Content"));

            var shade = new FrameworkElementFactory(typeof(Border));
            shade.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            shade.SetBinding(VisibilityProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });

            var card = new FrameworkElementFactory(typeof(Border));
            card.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            card.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            card.SetValue(Border.PaddingProperty, new Thickness(16));
            card.SetValue(Border.BackgroundProperty, Brushes.White);
            card.SetResourceReference(Border.BackgroundProperty, "MaterialDesignPaper");
            card.SetResourceReference(TextElement.ForegroundProperty, "MaterialDesignBody");

            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogContent)) { RelativeSource = RelativeSource.TemplatedParent });

            card.AppendChild(dialog);
            shade.AppendChild(card);
            root.AppendChild(shade);

            template = new ControlTemplate(typeof(DialogHost)) { VisualTree = root };
            template.Triggers.Add(new Trigger { Property = IsOpenProperty, Value = true, Setters = { new Setter(IsEnabledProperty, false, "Content") } });
        }

        public DialogHost()
        {
            // Set here, so that no theme style for ContentControl replaces it.
            Template = template;
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => CloseDialog(e.Parameter)));
            Loaded += (s, e) => { if (!loadedHosts.Contains(this)) loadedHosts.Add(this); };
            Unloaded += (s, e) => loadedHosts.Remove(this);
        }

        public object Identifier
        {
            get { return GetValue(IdentifierProperty); }
            set { SetValue(IdentifierProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public static Task<object> Show(object content, object dialogIdentifier)
        {
            return Show(content, dialogIdentifier, null, null);
        }

        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler)
        {
            return Show(content, dialogIdentifier, openedEventHandler, null);
        }

        public static Task<object> Show(object content, object dialogIdentifier, DialogClosingEventHandler closingEventHandler)
        {
            return Show(content, dialogIdentifier, null, closingEventHandler);
        }

        /// <summary>
        /// Shows content in the host named dialogIdentifier; the task ends with the parameter the
        /// dialog is closed with. An error, as in the package, ends up in that task.
        /// </summary>
        public static async Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            DialogHost host = Find(dialogIdentifier);
            if (host.IsOpen) throw new InvalidOperationException("The DialogHost is already open.");

            host.SetCurrentValue(DialogContentProperty, content);
            host.closingHandler = closingEventHandler;
            host.SetCurrentValue(IsOpenProperty, true);
            Task<object> task = host.result.Task;
            // Only this handler hears of the opening; the package also raises its DialogOpened
            // event and DialogOpenedCallback.
            openedEventHandler?.Invoke(host, new DialogOpenedEventArgs(host.session));
            return await task;
        }

        public static bool IsDialogOpen(object dialogIdentifier)
        {
            return Find(dialogIdentifier).IsOpen;
        }

        public static void Close(object dialogIdentifier)
        {
            Find(dialogIdentifier).CloseDialog(null);
        }

        private static DialogHost Find(object dialogIdentifier)
        {
            // Only a loaded host whose Identifier equals dialogIdentifier matches, so null finds
            // just hosts without one, and the first of several matches is taken; the package
            // instead lets null match any loaded host and throws when more than one host matches.
            var host = loadedHosts.FirstOrDefault(h => Equals(h.Identifier, dialogIdentifier));
            if (host == null) throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'.");
            return host;
        }

        private static void IsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DialogHost)d;
            if ((bool)e.NewValue)
            {
                host.session = new DialogSession(host);
                host.result = new TaskCompletionSource<object>();
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                host.session = null;
                host.closingHandler = null;
                host.result?.TrySetResult(null);
            }
        }

        internal void CloseDialog(object parameter)
        {
            if (!IsOpen) return;

            var closing = new DialogClosingEventArgs(session, parameter);
            // Only the handler passed to Show is asked here; the package also raises its
            // DialogClosing routed event and calls DialogClosingCallback before closing.
            closingHandler?.Invoke(this, closing);
            if (closing.IsCancelled) return;

            result.TrySetResult(parameter);
            SetCurrentValue(IsOpenProperty, false);
        }
    }

    public class DialogSession
    {
        private readonly DialogHost owner;

        internal DialogSession(DialogHost owner)
        {
            this.owner = owner;
        }

        public void UpdateContent(object content)
        {
            owner.SetCurrentValue(DialogHost.DialogContentProperty, content);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Unlike the package, which throws once a session has ended, both Close overloads here
        /// close whatever dialog the host has open at the time, even one shown after this
        /// session's.
        /// </summary>
        public void Close()
        {
            owner.CloseDialog(null);
        }

        public void Close(object parameter)
        {
            owner.CloseDialog(parameter);
        }
    }

    public class DialogOpenedEventArgs : EventArgs
    {
        internal DialogOpenedEventArgs(DialogSession session)
        {
            Session = session;
        }

        public DialogSession Session { get; private set; }
    }

    public class DialogClosingEventArgs : EventArgs
    {
        internal DialogClosingEventArgs(DialogSession session, object parameter)
        {
            Session = session;
            Parameter = parameter;
        }

        public DialogSession Session { get; private set; }
        public object Parameter { get; private set; }
        public bool IsCancelled { get; private set; }

        public void Cancel()
        {
            IsCancelled = true;
        }
    }
}

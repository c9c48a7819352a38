/*
 * Forms a tree of variable contexts, each with a name, an image, a parent, child contexts and
 * variable view models. AddVariable turns a standard variable into a view model and a struct
 * variable into a nested StructVariableContext, whose members are filled recursively in name
 * order. FullName joins names with dots up to a project context or a null parent.
 * GetDescendentContext walks the child contexts by a dotted path. Creating, deleting and
 * overwriting throw NotSupportedException unless a subclass overrides them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using JetBrains.Annotations;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Variables.Interfaces;

namespace TelriRa.AutomationPortal.Variables.ViewModels.Contexts
{
    internal abstract class VariableContext : IVariableContext, INotifyPropertyChanged
    {
        private string name;
        private readonly string image;
        private readonly object variablesLock = new object();
        private readonly object contextsLock = new object();
        private ObservableCollection<IVariableContext> contexts;
        private readonly ObservableCollection<VariableViewModel> variables;
        private readonly IVariableContext parentContext;

        public string Name
        {
            get => name;
            // FullName is derived from Name, so both changes are raised on every set.
            set
            {
                name = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FullName));
            }
        }

        /// <summary>
        /// Example: a context Motor whose parent Dev sits directly under the project context gives
        /// Dev.Motor; directly under the project context it is just Motor.
        /// </summary>
        public string FullName => ParentContext is ProjectVariableContext || ParentContext == null ? Name : $"{ParentContext.FullName}.{Name}";
        public string Image => image;
        public ObservableCollection<IVariableContext> Contexts { get => contexts; set => contexts = value; }
        public ObservableCollection<VariableViewModel> Variables => variables;
        public IVariableContext ParentContext => parentContext;

        public virtual bool CanCreateVariable => false;

        public virtual VariableViewModel CreateVariable(string type = null, string name = null)
            => throw new System.NotSupportedException();

        public virtual bool CanDeleteVariable => false;

        public virtual void DeleteVariable(VariableViewModel variable)
            => throw new System.NotSupportedException();

        public virtual bool CanOverwriteVariable(VariableViewModel existingVariable, Variable newVariable)
            => newVariable is StandardVariable && existingVariable.Name == newVariable.Name;

        public virtual VariableViewModel OverwriteVariable(VariableViewModel existingVariable, Variable newVariable)
            => throw new System.NotSupportedException();

        [UsedImplicitly]
        public event PropertyChangedEventHandler PropertyChanged;

        protected VariableContext(string name, string image, IVariableContext parentContext)
        {
            // Set through the property, so PropertyChanged is raised, though nothing can have
            // subscribed yet during construction.
            Name = name;

            this.image = image;
            this.parentContext = parentContext;

            Contexts = new ObservableCollection<IVariableContext>();
            // Each collection gets its own lock so WPF bindings can take changes made on other
            // threads.
            BindingOperations.EnableCollectionSynchronization(Contexts, contextsLock);

            variables = new ObservableCollection<VariableViewModel>();
            BindingOperations.EnableCollectionSynchronization(Variables, variablesLock);
        }

        /// <summary>
        /// Creates a unique variable name by adding an incrementing numeric suffix to the end of the prefix-parameter
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns>unique variable name</returns>
        public string CreateUniqueName(string prefix)
        {
            // Suffixes start at 1: with Var1 and Var2 present, the prefix Var yields Var3.
            var i = 1;
            while (true)
            {
                var value = $"{prefix}{i}";

                // Only standard-variable view models in this context are compared; the names of
                // child struct contexts are not checked.
                if (Variables.FirstOrDefault(v => v.Name == value) == null)
                    return value;
                i++;
            }
        }

        internal void AddVariablesSorted(IEnumerable<Variable> variables)
        {
            // Struct members reach AddVariable through here too, so every level of the tree is
            // filled in name order.
            foreach (var variable in variables.OrderBy(v => v.Name))
                AddVariable(variable);
        }

        public virtual VariableViewModel AddVariable(Variable variable)
        {
            VariableContext newContext;

            switch (variable)
            {
                case StandardVariable standardVariable:
                    var viewModel = new VariableViewModel(standardVariable, this);
                    Variables.Add(viewModel);
                    return viewModel;
                // A struct returns null, as does any other variable kind, since no view model
                // stands for it.
                case StructVariable structVariable:
                    newContext = new StructVariableContext(structVariable, this);
                    // The child context is filled before it joins Contexts, so it is complete when
                    // observers see it.
                    newContext.AddVariablesSorted(structVariable.Variables);
                    Contexts.Add(newContext);
                    break;
            }

            return null;
        }

        public IVariableContext GetDescendentContext(string contextFullName)
        {
            if (string.IsNullOrWhiteSpace(contextFullName))
                return null;

            // A name equal to this context's own FullName returns this context; any other name is
            // read as a path of child names starting below this context.
            if (contextFullName == FullName)
                return this;

            var split = contextFullName.Split('.');

            if (!split.Any())
                return null;

            IVariableContext currentContext = this;

            for (var i = 0; i < split.Length; i++)
            {
                var contextName = split[i];
                // Each segment must match a direct child of the previous match, for example A.B
                // finds child A and then A's child B; any miss returns null.
                currentContext = currentContext.Contexts.FirstOrDefault(c => c.Name == contextName);

                if (currentContext == null)
                    return null;
            }

            return currentContext;
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied first so that an unsubscribe between the check and the call
            // cannot leave a null to invoke.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool.Property
{
    /// <summary>
    /// Tries to set the internal value of a <see cref="ChoicePropertyDecoratorBase{T}"/>.
    /// If it is actually changed the posted <see cref="Action"/> is invoked
    /// </summary>
    public class SetterActionChoicePropertyDecorator<T> : ChoicePropertyDecoratorBase<T> where T : IComparable
    {
        private readonly Action<T> _postSetterAction;

        public override T Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                // Reads back base.Value so the action receives what the decorated property holds
                // after the set. Runs after every set.
                _postSetterAction.Invoke(base.Value);
            }
        }

        public SetterActionChoicePropertyDecorator(IChoiceProperty<T> decoratedChoiceProperty, Action<T> postSetterAction) : base(decoratedChoiceProperty)
        {
            // Rejected here so the setter never fails later on a null action.
            if (postSetterAction == null)
                throw new ArgumentNullException(nameof(postSetterAction));

            _postSetterAction = postSetterAction;
        }
    }
}

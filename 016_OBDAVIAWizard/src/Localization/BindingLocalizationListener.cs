using System.Windows.Data;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Object that supports updating some object on core localization change. 
    /// </summary>
    public class BindingLocalizationListener: BaseLocalizationListener
    {
        #region Properties
        /// <summary>
        /// Object that is updated on core localization change. 
        /// </summary>
        private BindingExpressionBase BindingExpression
        {
            get;
            set;
        }
        #endregion Properties

        #region Accessors
        /// <summary>
        ///     Set object that should be updated on core state.
        /// </summary>
        /// <param name="bindingExpression">Object that should be updated on core state.</param>
        public void SetBinding(BindingExpressionBase bindingExpression)
        {
            // Replaces any earlier expression, so each listener refreshes only one binding.
            this.BindingExpression = bindingExpression;
        }
        #endregion Accessors

        #region Callbacks
        /// <summary>
        ///     Called when culture changed. Update target.
        /// </summary>
        protected override void OnCultureChanged()
        {
            // A culture change that arrives before SetBinding does nothing. UpdateTarget re-runs
            // the converter against the new culture.
            this.BindingExpression?.UpdateTarget();
        }
        #endregion Callbacks
    }
}

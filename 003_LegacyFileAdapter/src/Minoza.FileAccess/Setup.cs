using Minoza.BusinessCore.Setup;
using Minoza.Model.Setup;

namespace Minoza.FileAccess
{
    /// <summary>
    /// A whole setup as files hold it: the engine's business setup and the model setup.
    /// </summary>
    public class Setup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Setup"/> class.
        /// </summary>
        /// <param name="business">The engine's business setup.</param>
        /// <param name="model">The model setup.</param>
        public Setup(BusinessSetup business, ModelSetup model)
        {
            Business = business;
            Model = model;
        }

        /// <summary>
        /// Gets the engine's business setup.
        /// </summary>
        public BusinessSetup Business { get; }

        /// <summary>
        /// Gets the model setup.
        /// </summary>
        public ModelSetup Model { get; }
    }
}

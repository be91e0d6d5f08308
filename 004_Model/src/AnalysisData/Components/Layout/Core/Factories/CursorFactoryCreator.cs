/*
 * Builds one cursor factory tied to the given visibility callback and registers every cursor of
 * every axis configuration with it, each tagged with its axis type.
 */
namespace Minoza.Model.Layout.Factories
{
    using System;
    using System.Collections.Generic;
    using Minoza.Model.Layout.Disposition.Configuration;

    internal static class CursorFactoryCreator
    {
        public static ICursorFactory CreateCursorFactory(Func<bool> showCursors, IEnumerable<LayoutAxisConfiguration> axisConfigurations)
        {
            var factory = new CursorFactory(showCursors);

            foreach (var layoutAxisConfiguration in axisConfigurations)
            {
                var axisType = layoutAxisConfiguration.Type;
                foreach (var layoutCursor in layoutAxisConfiguration.Cursors)
                {
                    // Each cursor is registered under its own axis's type, so cursors from
                    // different axes stay separate inside the one factory.
                    factory.AddConfiguration(axisType, layoutCursor);
                }
            }
            return factory;
        }
    }
}

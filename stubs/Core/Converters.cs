// Stand-in for the mapping part of the editor's core library (Dravevio.NextGenAP.Core.Converters):
// a Mapper runs the resolver exported through MEF for its source and target types on its own Properties.
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

namespace Dravevio.NextGenAP.Core.Converters
{
    public interface IMappingResolver<TSource, TTarget>
    {
        Dictionary<string, object> Properties { get; set; }

        void Map(TSource sourceInstance, ref TTarget targetInstance);
    }

    public abstract class MappingResolver<TSource, TTarget> : IMappingResolver<TSource, TTarget>
    {
        public const string BlockElementCollectionKey = "BlockElementCollection";
        public const string TargetPlcProtocolTypeKey = "TargetPlcProtocolType";
        public const string DiagramOutputDataSectionKey = "DiagramOutputDataSection";
        public const string DataSectionKey = "DataSection";
        public const string CommentSectionKey = "CommentSection";

        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        public abstract void Map(TSource sourceInstance, ref TTarget targetInstance);
    }

    public class Mapper<TSource, TTarget>
    {
        private static readonly ComposablePartCatalog Catalog = new AssemblyCatalog(typeof(Mapper<,>).Assembly);

        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public void Map(TSource sourceInstance, ref TTarget targetInstance)
        {
            using (var container = new CompositionContainer(Catalog))
            {
                var resolver = container.GetExportedValue<IMappingResolver<TSource, TTarget>>();
                resolver.Properties = Properties;
                resolver.Map(sourceInstance, ref targetInstance);
            }
        }
    }
}

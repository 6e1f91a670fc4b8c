// Stands in for Microsoft.Maui.Maps' map and pin handlers: plain handlers whose mappers take the app's additions.
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui.Maps.Handlers;

public interface IMapHandler : IViewHandler
{
}

public interface IMapPinHandler : IElementHandler
{
}

public class MapHandler : ViewHandler<IMap, object>, IMapHandler
{
    public static IPropertyMapper<IMap, IMapHandler> Mapper = new PropertyMapper<IMap, IMapHandler>(ViewMapper);

    public MapHandler() : base(Mapper)
    {
    }

    /// <summary>
    /// The platform view is a bare object, so mapped properties reach no native map.
    /// </summary>
    protected override object CreatePlatformView() => new();
}

public class MapPinHandler : ElementHandler<IMapPin, object>, IMapPinHandler
{
    public static IPropertyMapper<IMapPin, IMapPinHandler> Mapper = new PropertyMapper<IMapPin, IMapPinHandler>(ElementMapper);

    public MapPinHandler() : base(Mapper)
    {
    }

    protected override object CreatePlatformElement() => new();
}

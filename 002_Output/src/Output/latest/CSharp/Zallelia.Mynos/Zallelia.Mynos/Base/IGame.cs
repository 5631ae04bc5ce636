using Zallelia.Mynos.Collections;
using Zallelia.Mynos.Services;

namespace Zallelia.Mynos
{
    public interface IGame
    {
        EventManager EventManager
        {
            get;
        }

        SystemManager SystemManager
        {
            get;    
        }
    }
}

/*
 * Pairs a popup dialog identifier with a flag saying whether to hide it.
 */
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Models.Dtos
{
    public class PopupSetting
    {
        public PopupDialog Id { get; set; }

        public bool Hide { get; set; }
    }
}

/*
 * Shared enum naming the axes an editor can manipulate.
 */
namespace EvSharedStruct
{
    public class EvSharedEnum
    {
        public enum EvEditorAxe { X_AXE = 0, Y_AXE, Z_AXE, WIDTH_AXE, NO_AXE};
    }
}

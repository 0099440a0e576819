/*
 * Editor helpers: one scales a value by camera distance, the other reports which manipulation axis
 * of an item a cursor ray selects.
 */
using Microsoft.Xna.Framework;

namespace EvSharedStruct
{
    public class EvMiscEditorHelpers
    {
        public static float CalculateZoomFactor(Vector3 a_point_position, Vector3 a_camera_position, float a_scale)
        {
            // Worked example: with a scale of 2 and a camera 50 units from the point, the result
            // is 2 * 50 / 10 = 10.
            return a_scale * Vector3.Distance(a_camera_position, a_point_position) / 10.0f;
        }

        public static EvSharedEnum.EvEditorAxe SelectAxeOfSelectedItem(Ray cursor_ray, IEvEditable an_item, float a_scale)
        {
            return EvSharedEnum.EvEditorAxe.NO_AXE;
        }
    }
}

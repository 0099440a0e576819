namespace EvSharedStruct
{
    /// <summary>
    /// An item the track editor can select and rotate. Visibility is not part of it, since track
    /// widths have none.
    /// </summary>
    public interface IEvEditable
    {
        void Rotate(EvSharedEnum.EvEditorAxe an_axe, float mouse_move);

        string Name
        {
            get;
        }
    }

    /// <summary>
    /// Marks a settings class whose public fields the editor shows through reflection.
    /// </summary>
    public interface IEvReflectionable
    {
    }
}

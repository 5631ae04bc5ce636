using System;

using Zallelia.Mynos.Math;

namespace Zallelia.Mynos.EventData
{
    /// <summary>
    /// Data for mouse click.
    /// </summary>
    [Serializable]
    public class MouseClickData
    {
        /// <summary>
        /// Gets or sets mouse pointer position on screen.
        /// </summary>
        public Vector2F ScreenPosition { get; set; }

        /// <summary>
        /// Gets or sets clicked object position in the world.
        /// </summary>
        public Vector3F WorldPosition { get; set; }

        /// <summary>
        /// Gets or sets clicked object.
        /// </summary>
        public object ClickedObject { get; set; }

        /// <summary>
        /// Gets or sets object hit by ray cast from camera to screen position.
        /// </summary>
        public object RayCastHits { get; set; }

        /// <summary>
        /// Gets text representation of event.
        /// </summary>
        /// <returns>Text representation of event.</returns>
        public override string ToString()
        {
            // string.Format writes null arguments as empty text, so an event with no clicked
            // object or no hits still formats, ending in "Clicked object:  Hits: ". The vectors
            // appear through their own ToString.
            return string.Format(
                "Screen pos: {0} World position: {1} Clicked object: {2} Hits: {3}",
                this.ScreenPosition,
                this.WorldPosition,
                this.ClickedObject,
                this.RayCastHits);
        }
    }
}

// Stand-in for the host's face colour and face selection on the open part (see Database.cs);
// selection prints one line.
using System;
using System.Collections.Generic;

namespace Mastercam.IO
{
    public static partial class FileManager
    {
        /// <summary>Sets a face's colour and marks the part changed; false when there is no such face.</summary>
        public static bool SetFaceColor(int faceId, int color)
        {
            var face = CurrentPart.FindFace(faceId);
            if (face == null) return false;
            face.Color = color;
            IsDatabaseChanged = true;
            return true;
        }

        /// <summary>Selects the given faces in the given colour and fits the view to them, zoomed by fitRate.</summary>
        public static void SelectFaces(IEnumerable<int> faceIds, int color, double fitRate)
        {
            CurrentPart.SelectedFaces.Clear();
            CurrentPart.SelectedFaces.AddRange(faceIds);
            Console.WriteLine("[selection] faces " + string.Join(",", CurrentPart.SelectedFaces) + ", colour " + color + ", fit " + fitRate);
        }
    }
}

/*
 * Static stage settings shared by room matching, cell rendering, start picks and skin assignment.
 */
namespace Realtime
{
    public static class StageParameter 
    {
        public static int xLength = 23;
        public static int yLength = 23;
        public static int bomNum = 70;
        public static int stepBomEmissionSize = 4;
        public static int skinNum = 5;
    }
}

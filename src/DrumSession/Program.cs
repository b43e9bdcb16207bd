namespace DrumSession
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (DrumSessionGame game = new DrumSessionGame())
            {
                game.Run();
            }
        }
    }
#endif
}

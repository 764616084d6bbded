namespace FastBall2_XBox360
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (FastBall2 game = new FastBall2())
            {
                game.Run();
            }
        }
    }
#endif
}

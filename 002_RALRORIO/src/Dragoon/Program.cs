/*
 * Entry point: creates the game, runs its loop until exit, and disposes it through the using
 * block.
 */
using System;

namespace RALRORIO.Dragoon
{
    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        private static void Main(String[] args)
        {
            using (var game = new DragoonGame())
            {
                game.Run();
            }
        }
    }
}

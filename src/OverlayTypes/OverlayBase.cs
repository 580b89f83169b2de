using System;
using System.IO;
using System.Linq;
using AlraNor.Common.Log;
using AlraNor.Entities;
using HandContexts;
using HandHistoryFormatting;
using SiteFolders;

namespace OverlayTypes
{
    /// <summary>
    /// The text importers' base: the table name, window title and overlay are handled as by the iPoker
    /// importer, but the hand is written as PokerStars-style text (HandHistoryFormatter) and appended
    /// to one file per table or tournament in the poker site's folder that PrepareFolders creates.
    /// </summary>
    internal class OverlayBase : HandCapture.HandHistoryImporter
    {
        private static readonly object FileLock = new object();

        public override void Import(HandContext handHistoryData)
        {
            var hand = handHistoryData.GetHandHistory();
            try
            {
                hand.TableName = CleanTableName(hand.TableName);
                TrackWindow(handHistoryData.GetWindowHandle(), BuildTableTitle(handHistoryData));

                var text = new HandHistoryFormatter().FormatHand(hand);
                // Keyed like the iPoker snapshots: tournament id, else the cleaned table name.
                var fileKey = hand.GameDescription.IsTournament ? hand.GameDescription.Tournament.TournamentId : hand.TableName;
                var folder = SiteFolderLocator.GetSiteFolders(EnumPokerSites.PPPoker).First().Item2.Path;

                lock (FileLock)
                {
                    Directory.CreateDirectory(folder);
                    // A blank line parts one hand from the next.
                    File.AppendAllText(Path.Combine(folder, fileKey + ".txt"), text + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                LogProvider.Log.Error(this, $"error writing hand: {hand.HandId} - {handHistoryData.GetWindowHandle()}", ex);
            }
        }
    }
}

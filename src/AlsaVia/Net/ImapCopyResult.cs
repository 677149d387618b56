/*
 * Records the outcome of copying messages between two folders as pairs of composed unique ids, one
 * source id and one target id per copied message. The constructor pairs uids[i] with copyuids[i]
 * and composes each with its own folder's validity id. It stores every pair in two lists that keep
 * the given order and in two dictionaries for lookup in either direction. The public members only
 * read this state, rebuilding arrays and message sets from the lists on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net.Sockets;
using System.Net.Security;

using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Net
{
    public class ImapCopyResult
    {
        private readonly Dictionary< string, string> m_sourceToTarg;
        private readonly Dictionary< string, string> m_targToSource;
        private readonly List< string> m_sources;
        private readonly List< string> m_targets;

        /// <summary>
        /// A zero validity id on either side, or arrays of different length, leave no way to pair
        /// ids, so the whole result is rejected as a parsing error.
        /// </summary>
        internal ImapCopyResult( uint sourceValidityId, uint targetValidityId, uint[] uids, uint[] copyuids )
        {
            if( sourceValidityId == 0 || targetValidityId == 0 || uids.Length != copyuids.Length )
            {
                throw new ImapException( "Unable to parse server response.", ImapExceptionStatus.ParsingError );
            }
            m_sourceToTarg = new Dictionary< string, string>();
            m_targToSource = new Dictionary< string, string>();
            m_sources = new List< string>();
            m_targets = new List< string>();
            for( int i = 0; i < uids.Length; ++i )
            {
                string source = ImapMessageSet.ComposeUniqueId( sourceValidityId, uids[ i ] );
                string target = ImapMessageSet.ComposeUniqueId( targetValidityId, copyuids[ i ] );
                // A repeated uid overwrites its earlier dictionary entry while the lists keep
                // both, so MessageCount counts pairs, not distinct ids.
                m_targToSource[ target] = source;
                m_sourceToTarg[ source] = target;
                m_sources.Add( source);
                m_targets.Add( target);
            }
        }

        public string[] GetTargetUniqueIds()
        {
            return m_targets.ToArray();
        }

        public string[] GetSourceUniqueIds()
        {
            return m_sources.ToArray();
        }

        public ImapMessageSet GetTargetMessageSet()
        {
            ImapMessageSet results = new ImapMessageSet();
            foreach (string uniqueid in m_targets)
            {
                results.Add(uniqueid);
            }
            return results;
        }
        public ImapMessageSet GetSourceMessageSet()
        {
            ImapMessageSet results = new ImapMessageSet();
            foreach (string uniqueid in m_sources)
            {
                results.Add( uniqueid);
            }
            return results;
        }

        public string MapTargetToSource( string targetUniqueId)
        {
            string uid;
            // TryGetValue leaves uid null when the id is not in this result, so an unknown id
            // returns null rather than throwing.
            m_targToSource.TryGetValue(targetUniqueId, out uid);
            return uid;
        }

        public string MapSourceToTarget(string sourceUniqueId)
        {
            string uid;
            m_sourceToTarg.TryGetValue(sourceUniqueId, out uid);
            return uid;
        }

        public Int32 MessageCount
        {
            get { return m_targets.Count; }
        }
    }

}

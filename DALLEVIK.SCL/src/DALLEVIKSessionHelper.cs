/*
 * Prepares a new session: one helper picks a name not yet used on its channel, and the other
 * applies the session's default type and protocol.
 */
using System;
namespace DALLEVIK.SCL
{
    public class DALLEVIKSessionHelper
    {
        public static void SetDefaultName(DALLEVIKSession sesn)
        {
            string name = sesn.GetDefaultName();
            int ndx = 2;
            string sessionName = name;

            // When the default name is taken, the suffixes _2, _3 and so on are tried; with S and
            // S_2 in use, the name becomes S_3.
            if (sesn.Channel.FindSession(name) != null)
            {
                do
                {
                    sessionName = String.Format("{0}_{1}", name, ndx++);
                } while (sesn.Channel.FindSession(sessionName) != null);
            }

            sesn.Name = sessionName;
        }

        public static void SetType(DALLEVIKSession sesn)
        {
              sesn.GenderType = sesn.GetDefaultType();
              sesn.Protocol = sesn.GetDefaultProtocol();
        } 
    }
}

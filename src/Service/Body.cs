/*
 * Empty type with no members, so instances carry no data.
 */
using System.Xml.Serialization;
using System.Web.Services;

namespace IXTATIX.Client.Service
{
    public class Body
    { }
}

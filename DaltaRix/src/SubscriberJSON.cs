/*
 * The 2100C (subscriber name) loop of an X12 271 as plain JSON classes, with only the values the
 * differences stylesheet compares: the COM class copies the parsed loop into a Rootobject by a JSON
 * round-trip (matching property names carry over), adds the payer's name, and turns it into a
 * Subscriber element for that stylesheet. The requested subscriber of the 270
 * (X12_270_RequestJSON) takes the same shape.
 */
namespace DaltaRix
{
    public class SubscriberJSON
    {
        public class Rootobject
        {
            public NM1 NM1 { get; set; }
            public N3 N3 { get; set; }
            public N4 N4 { get; set; }
            public DMG DMG { get; set; }
            public string PayerName { get; set; }
        }

        public class NM1
        {
            public string NM103 { get; set; }
            public string NM104 { get; set; }
            public string NM109 { get; set; }
        }

        public class N3
        {
            public string N301 { get; set; }
            public string N302 { get; set; }
        }

        public class N4
        {
            public string N401 { get; set; }
            public string N402 { get; set; }
            public string N403 { get; set; }
        }

        public class DMG
        {
            public string DMG02 { get; set; }
            public string DMG03 { get; set; }
        }
    }
}

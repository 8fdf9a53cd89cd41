/*
 * Plain data classes that form a nested envelope: ServiceEntity holds one ServiceBody under
 * SERVICE, and ServiceBody pairs a Head with a Body. They hold no logic, and each property only
 * gets or sets a private field, so any level stays null until assigned.
 */
namespace IXTATIX.Client.Service
{
    public class ServiceEntity
    {
        private ServiceBody sERVICEField;

        /// <remarks/>
        public ServiceBody SERVICE
        {
            get
            {
                return this.sERVICEField;
            }
            set
            {
                this.sERVICEField = value;
            }
        }

    }

    /// <summary>
    /// HEAD and BODY, like SERVICE above, are upper-case property names, and a serializer that maps
    /// by property name writes them exactly so.
    /// </summary>
    public class ServiceBody
    {

        private Head hEADField;

        private Body bODYField;

        /// <remarks/>
        public Head HEAD
        {
            get
            {
                return this.hEADField;
            }
            set
            {
                this.hEADField = value;
            }
        }

        /// <remarks/>
        public Body BODY
        {
            get
            {
                return this.bODYField;
            }
            set
            {
                this.bODYField = value;
            }
        }


    }
}

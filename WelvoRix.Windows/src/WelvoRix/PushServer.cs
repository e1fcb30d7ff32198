/*
 * Holds a region and domain pair, exposed as public fields and through get and set methods. The
 * private constructor means only code inside this class can create one.
 */
namespace WelvoRix
{
    public class PushServer
    {
        public string region;
        public string domain;

        private PushServer(string r, string d)
        {
            region = r;
            domain = d;
        }

        public string getregion()
        {
            return region;
        }

        public void setregion(string region)
        {
            this.region = region;
        }

        public string getdomain()
        {
            return domain;
        }

        public void setdomain(string domain)
        {
            this.domain = domain;
        }
    }
}

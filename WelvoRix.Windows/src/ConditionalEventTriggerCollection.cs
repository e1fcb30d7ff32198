/*
 * Typed List of ConditionalEventTrigger, adding no members beyond List itself.
 */
using System.Collections.Generic;

namespace WelvoRix.Windows
    {
    public class ConditionalEventTriggerCollection : List<ConditionalEventTrigger>
        {

        }
    }

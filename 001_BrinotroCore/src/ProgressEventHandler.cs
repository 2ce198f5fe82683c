/*
 * Handler signature for events that carry progress event data.
 */
using Brinotro.Core;

namespace Brinotro.Core
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}

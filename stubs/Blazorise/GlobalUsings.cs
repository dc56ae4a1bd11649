// Stand-in for Blazorise: namespaces used throughout.
global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.Rendering;
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Threading.Tasks;
global using System.Globalization;
global using System.Linq.Expressions;

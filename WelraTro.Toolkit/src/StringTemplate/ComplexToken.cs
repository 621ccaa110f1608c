/*
 * Resolves a dotted template path such as user.Orders.0.Total against a token's object, one
 * segment at a time. Each segment is read as an array element, a field, a property or indexer, or
 * a method call, with members looked up through the shared type cache. After every step, a value
 * whose type has an extender on the owning template is wrapped in that extender. A null at any
 * step stops evaluation with a StringTemplateException naming the path so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace WelraTro.Toolkit.StringTemplate
{
    internal sealed class ComplexToken : TemplateToken
    {
        public ComplexToken(StringTemplate st, string name, object token) : base(st, name, token)
        {
        }

        public override object Evaluate(TemplatePiece piece)
        {
            if (!(piece is ComplexPiece))
            {
                throw new ArgumentException("Piece is a " + piece.GetType().Name + ", expected ComplexPiece.");
            }

            var complexPiece = (ComplexPiece) piece;
            object value = Token;

            var type = value.GetType();
            // When the piece starts with this token's name, segment 0 is skipped, so {user.Name}
            // on token user reads only Name. When this token is the default for an unknown name,
            // the whole path from segment 0 is resolved on its object.
            for (int i = complexPiece.Token == Name ? 1 : 0, count = complexPiece.Segments.Length; i < count; i++)
            {
                var segment = complexPiece.Segments[i];

                // Only a segment that parses as an integer indexes an array; other segments on an
                // array, such as Length, go through member lookup.
                if (type.IsArray && int.TryParse(segment.Name, out int id))
                {
                    // Array.GetValue boxes elements, so arrays of value types are indexed too.
                    value = ((Array)value).GetValue(id);
                    if (value == null)
                    {
                        throw new StringTemplateException(
                            $"Array '{StringUtils.ToString(complexPiece.Segments, '.', 0, i + 1)}' returned null at index {id}.");
                    }
                }
                else
                {
                    var infos = GetMembers(segment, type);

                    switch (infos[0].MemberType)
                    {
                        case MemberTypes.Field:
                            value = ((FieldInfo)infos[0]).GetValue(value);
                            break;
                        case MemberTypes.Method:
                            value = ProcessMethod(segment, infos, value);
                            break;
                        case MemberTypes.Property:
                            value = ProcessProperty(segment, infos, value);
                            break;
                    }

                    // ProcessMethod and ProcessProperty return null when no candidate fits, so a
                    // missing overload, a void method and a member holding null all end up here.
                    if (value == null)
                    {
                        string token = StringUtils.ToString(complexPiece.Segments, '.', 0, i + 1) + "." + infos[0].Name;
                        throw new StringTemplateException($"Token member '{token}' returned null.", token);
                    }
                }

                // The extender is built by Activator.CreateInstance with the value, which needs a
                // public constructor taking it. A DateTime becomes a DateTimeTypeExtender, and a
                // following MonthEnd segment reads its property; the starting token object itself
                // is not wrapped.
                type = value.GetType();
                if (StringTemplate.TypeExtenders.ContainsKey(type))
                {
                    var extenderType = StringTemplate.TypeExtenders[type];
                    value = Activator.CreateInstance(extenderType, value);
                    type = extenderType;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the first usable candidate: a plain property is read directly, and a
        /// one-parameter indexer gets the segment name converted to its parameter type. For a List,
        /// segment "3" becomes index 3; for a string-keyed dictionary, segment "key" passes
        /// unchanged. Returns null if nothing fits.
        /// </summary>
        private static object ProcessProperty(Segment segment, IEnumerable<MemberInfo> infos, object obj)
        {
            // Check against non-index properties first
            // This. NameValueCollection. Item("First") == NameValueCollection.First
            // Special for collections, may conflict with Item("First") definition in other scenarios.
            foreach (PropertyInfo info in infos)
            {
                ParameterInfo[] parameters = info.GetIndexParameters();

                if (parameters.Length == 0)
                {
                    return info.GetValue(obj, null);
                }

                if (parameters.Length == 1)
                {
                    Type parameterType = parameters[0].ParameterType;
                    try
                    {
                        // A numeric indexer is passed over for a non-integer name, so the next
                        // candidate, such as a string indexer, can take it instead.
                        if (TypeUtils.IsNumeric(parameterType) && !int.TryParse(segment.Name, out _))
                        {
                            continue;
                        }

                        object parameter = Convert.ChangeType(segment.Name, parameterType, CultureInfo.InvariantCulture);

                        return info.GetValue(obj, new[] {parameter});
                    }
                    catch (TargetInvocationException e)
                    {
                        // A missing dictionary key arrives wrapped by reflection and is reported
                        // with its own message; other indexer failures keep an inner
                        // StringTemplateException or wrap the cause.
                        if (e.InnerException is KeyNotFoundException)
                        {
                            throw new StringTemplateException(e.InnerException.Message, segment.ToString(), e.InnerException);
                        }

                        throw (e.InnerException as StringTemplateException) ?? new StringTemplateException($"Indexer '{info.DeclaringType.Name}' invocation failed.", segment.ToString(), e.InnerException);
                    }
                    catch (Exception e)
                    {
                        Logger.Global.LogVerbose("Skipping indexer of '{0}'. Cannot convert '{1}' to type '{2}'. ({3})", info.DeclaringType.Name, segment.Name, parameterType.Name, e.Message);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tries each overload whose parameter count equals the argument count, or that ends in a
        /// params array. Each argument string is converted with the invariant culture, and the
        /// first overload that converts and runs gives the result.
        /// </summary>
        private object ProcessMethod(Segment segment, IEnumerable<MemberInfo> infos, object obj)
        {
            foreach (MethodInfo info in infos)
            {
                ParameterInfo[] parameters = info.GetParameters();
                bool isParams = false;
                if (parameters.Length > 0)
                {
                    isParams = Attribute.IsDefined(parameters[parameters.Length - 1], typeof(ParamArrayAttribute));
                }
                
                if (isParams || segment.Arguments.Length == parameters.Length)
                {
                    try
                    {
                        var args = new List<object>(segment.Arguments.Length);
                        var varArgs = new List<object>();

                        for (int i = 0; i < segment.Arguments.Length; i++)
                        {
                            string arg = segment.Arguments[i];

                            // For Format(string, params object[]) called as Format(a, b, c), a
                            // goes to args, while b and c go to varArgs and are passed as one
                            // array.
                            bool isVarArg = isParams && i >= parameters.Length - 1;
                            var parameter = isVarArg ? parameters[parameters.Length - 1] : parameters[i];
                            var parameterList = isVarArg ? varArgs : args;
                            var parameterType = isVarArg ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
                            
                            //[args.]: method(@processStatus) --> method(args.processStatus), Use value "processStatus" as defined in the Template
                            if (arg.StartsWith("@"))
                            {
                                arg = arg.Remove(0, 1);
                            }

                            //[args]: annotations[Newtonsoft.Json] --> args.annotations[Newtonsoft.Json], recurse using the Template
                            // ReSharper disable once PossibleNullReferenceException
                            else if (arg.Contains(@"."))
                            {
                                // The argument is rendered as {user.Name}-style text and evaluated
                                // by the owning template; if that gives null, the text is kept and
                                // converted as written.
                                object evaluated = StringTemplate.GetValue(StringTemplate.CreateTemplate(arg));
                                if (evaluated != null) 
                                {
                                    arg = evaluated.ToString();
                                }
                            }

                            // Enum parameters are parsed through TypeUtils, since
                            // Convert.ChangeType does not turn a string into an enum.
                            if (parameter.ParameterType.IsEnum)
                            {
                                parameterList.Add(TypeUtils.EnumParse(arg, parameterType));
                            }
                            else
                            {
                                parameterList.Add(Convert.ChangeType(arg, parameterType, CultureInfo.InvariantCulture));
                            }
                        }

                        if (isParams && varArgs.Count > 0)
                        {
                            args.Add(varArgs.ToArray());
                        }

                        return info.Invoke(obj, args.ToArray());
                    }
                    catch (TargetInvocationException e)
                    {
                        // An exception thrown by the invoked method ends the search. A nested
                        // StringTemplateException passes through, while conversion or
                        // parameter-count failures are only logged and the next overload is tried.
                        throw new StringTemplateException($"Method '{info.DeclaringType.Name}.{info.Name}' invocation failed.", segment.ToString(), e.InnerException);
                    }
                    catch (StringTemplateException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Logger.Global.LogVerbose("Cannot invoke method '{0}' of type {1}. ({2})", info.Name, info.DeclaringType.Name, e.Message);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A segment with parentheses looks up methods by exact, case-sensitive name. Otherwise a
        /// field or property is looked up, falling back to the type's default members, such as a C#
        /// indexer, so {list.2} or {map.key} reach Item. An empty result throws not-found.
        /// </summary>
        private static MemberInfo[] GetMembers(Segment segment, Type t)
        {
            MemberInfo[] infos;

            var cache = StringTemplate.TypeCache.Instance;

            if (segment.IsMethodCall)
            {
                infos = cache.FindMethod(t, segment.Name).ToArray();
            }
            else
            {
                infos = cache.FindMembers(t, segment.Name).ToArray();

                if (infos.Length == 0) //No public field or property found with supplied name -> Possible index call
                {
                    infos = cache.GetDefaultMembers(t);
                }
            }

            if (infos == null || infos.Length == 0)
            {
                throw new StringTemplateException($"Member '{segment.Name}' not found in Token '{t.Name}'", segment.ToString());
            }
            return infos;
        }
    }
}

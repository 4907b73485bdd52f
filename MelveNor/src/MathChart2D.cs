/*
 * A Windows Forms control that plots a function typed as text, in one of three chart types: y from
 * x, a parametric pair x(t) and y(t), or a polar radius r(t). Each expression is held by a
 * TermManager, whose Compile parses the text into a tree of Term_Base nodes. SetupArray then
 * samples the active trees over the interval A..B and passes the coordinate arrays to a MathChart
 * object. Render has MathChart draw into a bitmap, which the picture box shows; that bitmap exists
 * only after a size change with a positive size, so Render and SaveChart do nothing before then.
 * Setting an expression selects the chart type, but new points appear only after Compile or a
 * resize. Mouse moves over the picture are converted to chart coordinates through
 * MathChart.GetRealPoint and passed on to OnChartMouseMove subscribers.
 */
namespace MelveNor
{
	/// <summary>
	/// The control owns one TermManager per expression slot and a single MathChart. Its picture box
	/// displays m_bitmap, which is rebuilt on each resize.
	/// </summary>
	public class MathChart2D : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Shows m_bitmap. Its SizeChanged, MouseMove and MouseLeave events drive bitmap creation
		/// and the mouse events this control raises.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MathChart2D()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(16, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 40);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.SizeChanged += new System.EventHandler(this.pictureBox1_SizeChanged);
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.MouseLeave += new System.EventHandler(this.pictureBox1_MouseLeave);
			// 
			// MathSolver
			// 
			this.Controls.Add(this.pictureBox1);
			this.Name = "MathSolver";
			this.Size = new System.Drawing.Size(80, 64);
			this.Load += new System.EventHandler(this.MathChart2D_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MathChart2D_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		
		#region Evaluated Functions
		// BinaryAction описывает делегат для арифметических операций
		private delegate double BinaryAction(double a, double b); 
		// UnaryAction - делегат для функций работы с 1 аргументом
		private delegate double UnaryAction(double a);
		// Объявляем операции для BinaryAction
		private static double Sum(double a, double b)	// Сложение
		{
			return a+b;
		} 
		private static double Dif(double a,double b)	// Вычитание
		{
			return a-b;
		} 
		/// <summary>
		/// A zero divisor follows IEEE double rules and gives infinity or NaN, not an exception. A
		/// plotted division can therefore contain non-finite values.
		/// </summary>
		private static double Div(double a, double b)	// Деление
		{
			return a/b;
		} 
		private static double Mul(double a, double b)	// Умножение
		{
			return a*b;
		} 
		/// <summary>
		/// Node of an expression tree. SetX pushes the current argument value down to the leaves,
		/// and Evaluate then computes bottom-up, multiplying each node's result by m_Sign.
		/// </summary>
		private abstract class Term_Base
		{
			/// <summary>
			/// Holds 1 or -1. InvertSign flips it, so negating a node twice restores its value.
			/// </summary>
			protected int m_Sign = 1;
			public abstract void SetX(double X);
			public abstract double Evaluate();
			public void InvertSign()
			{
				m_Sign*=-1;
			}

		} // Базовый класс-член
		/// <summary>
		/// Leaf node that is either a fixed constant or the placeholder for the chart argument.
		/// </summary>
		private class ValueTerm: Term_Base
		{

			private double m_A;
			/// <summary>
			/// The value constructor sets this to true, making the leaf a constant that SetX leaves
			/// alone. The parameterless constructor sets it to false, so SetX overwrites m_A with
			/// each sample.
			/// </summary>
			private bool m_bA; // истина только для функции
			public ValueTerm(double A)
			{
				m_A = A;
				m_bA = true;
			}
			public ValueTerm()
			{
				m_A = 0;
				m_bA = false;
			}

			/// <summary>
			/// In "2*X" the leaf for 2 keeps its value, while the leaf for X receives every sampled
			/// argument.
			/// </summary>
			public override void SetX(double X)
			{
				if(!m_bA) m_A = X;
			}
			public override double Evaluate()
			{
				return m_Sign*m_A;
			}
		}
		/// <summary>
		/// Applies a one-argument function such as Math.Sin to the value of its single child. With
		/// a null child it evaluates to 0.
		/// </summary>
		private class UnaryTerm: Term_Base
		{

			private Term_Base m_term;
			private UnaryAction m_Action;

			public UnaryTerm(Term_Base term, UnaryAction Action)
			{
				m_term = term;
				m_Action = Action;
			
			}

			public override void SetX(double X)
			{
				if(m_term!=null) m_term.SetX(X);
			}
			public override double Evaluate()
			{
				double result=0;
				if(m_term!=null) result = m_Action(m_term.Evaluate());
				return m_Sign*result;
			}
		}
		/// <summary>
		/// Combines two children with m_Action, with m_term1 as the left operand; the order matters
		/// for Div and Dif. If either child is null the node evaluates to 0.
		/// </summary>
		private class BinaryTerm: Term_Base
		{

			private Term_Base m_term1; //первый дочерний член
			private Term_Base m_term2;  // второй дочерний член
			private BinaryAction m_Action;  // арифметическая операция

			public BinaryTerm(Term_Base term1, Term_Base term2, BinaryAction Action)
			{
				m_term1 = term1;
				m_term2 = term2;
				m_Action = Action;
			}

			public override void SetX(double X)
			{
				if (m_term1 != null) m_term1.SetX(X);
				if (m_term2 != null) m_term2.SetX(X);
			}
			public override double Evaluate()
			{
				double result=0;
				if(m_term1!=null&&m_term2!=null)
					result = m_Action(m_term1.Evaluate(),m_term2.Evaluate());
				return m_Sign*result;
			}
		}
		/// <summary>
		/// Owns one expression string, compiles it into the tree m_term and evaluates that tree for
		/// a given argument. m_Expression keeps the text as set, while m_InternalExp holds the
		/// upper-cased, space-free text that the extraction helpers index into.
		/// </summary>
		private class TermManager
		{

			private bool IsSign(char ch)
			{
				return ch=='+'||ch=='-'||ch=='/'||ch=='*';
			}
			/// <summary>
			/// Both comma and period count as decimal separators, so "2.5" and "2,5" are read
			/// alike.
			/// </summary>
			private bool IsSeparator(char ch)
			{
				return ch==','||ch=='.';
			}
			// Извлекает функцию из выражения и возвращает ее в параметре Function
			// Нет проверки корректности выражения
			private void ExtractFunction(int StartPos, out int EndPos, out string Function)
			{
				// Collects the run of letters and digits starting at StartPos, so "LOG10" is read
				// as one name. EndPos returns the index of the first character outside that run.
				string result="";
				int end = m_Expression.Length;
				for(int current=StartPos;current<m_InternalExp.Length;current++)
				{
					if(char.IsLetterOrDigit(m_InternalExp[current])) result+=m_InternalExp[current];
					else
					{
						end = current;
						break;
					}
				}
				EndPos = end;
				Function = result;

			}

			// Извлекает числовое значение в выражении и возвращает в параметре Value
			// Если все прошло нормально - возвращает true
			// Нет проверки корректности выражения
			private bool ExtractNumber(int StartPos, out int EndPos, out double Value)
			{
				// Digits are copied as they are and every separator is turned into a comma before
				// parsing.
				int end = m_Expression.Length;
				double value=0;
				string val_str="";
				bool result=false;
				for(int current=StartPos;current<m_InternalExp.Length;current++)
				{
					if(char.IsDigit(m_InternalExp[current])) val_str+=m_InternalExp[current];
					else if(IsSeparator(m_InternalExp[current])) val_str+=',';
					else
					{
						end = current;
						break;
					}

				}
				Value = 0;
				EndPos = end;
				try
				{
					// A new NumberFormatInfo with comma as the decimal separator makes the parse
					// independent of the current culture.
					System.Globalization.NumberFormatInfo format = new System.Globalization.NumberFormatInfo();
					format.NumberDecimalSeparator = ",";
					// "1.2.3" becomes "1,2,3", which has two decimal separators and fails under
					// NumberStyles.Float. The method then returns false and Value stays 0.
					value = double.Parse(val_str, System.Globalization.NumberStyles.Float, format);
					Value = value;
					result = true;
				}
				catch
				{
					result = false;
				}

				return result;
			}

			/// <summary>
			/// Recursive parser. Starting at nStartPos it folds operands into term, from left to
			/// right, while * and / are pending. On + or - it parses the whole remainder in one
			/// recursive call and adds it. On ')' it stops and reports the index past the bracket
			/// in EndPos. It returns the tree built so far, or null when any part fails to parse.
			/// </summary>
			private Term_Base ParseTerm(string Expression,int nStartPos, out int EndPos)
			{
				if(Expression.Length<1)
				{
					EndPos = 0; return null;
				}
				int current = nStartPos;
				char ch; // pointer to character inside the string 
				double value=0; // current term
				// Starts at -1, meaning no operator is pending, so the first operand read is only
				// stored in term.
				int oldSign=-1;		// Тип операции - вычесть сложить и т.д
				int end = 0;
				Term_Base term=null;		// Первый член 
				Term_Base term2=null;		// Второй член
				Term_Base right=null;		// Результат с учетом типа операции
				// Compared against names read from the upper-cased text, so an argument of "x"
				// matches "X".
				string Arg = m_sArg.ToUpperInvariant();
				bool sign = false;
				while(current<Expression.Length)
				{
					// Проверяем каждый символ
					ch = Expression[current]; 
					// Example "2*X": 2 becomes the first term, * sets oldSign to 3, and X then
					// produces Mul(2, X).
					if(char.IsDigit(ch))
					{
						// если цифра - это число
						// читаем до конца сточку
						if(ExtractNumber(current, out end, out value))
						{
							if(term==null)
							{
								// если первый член еще не определен
								term = new ValueTerm(value);
								right=term;

							}
							current = end;
							// Operator code oldSign: 0 means add, 2 divide, 3 multiply. A number read
							// as the first term is not combined with anything.
							if(oldSign==2)
							{
								// если был вызван из деления - делим
								term2 = new ValueTerm(value); 
								// Only the operand right after / is divided. "1/2*4" folds as
								// Mul(Div(1,2),4) = 2.
								right = new BinaryTerm(term, term2, new BinaryAction(Div));
								term = right;
								m_Assimptote=true;

							}
							else if(oldSign==3)
							{
								term2 = new ValueTerm(value);
								right = new BinaryTerm(term, term2, new BinaryAction(Mul));
								term = right;
							}// если был вызван из умножения - умножаем
							else
							{//если для складывания или вычитания был вызван - выходим
							}

						}
						else
						{
							// A number that cannot be parsed makes the whole call return null.
							right=null;
							break;
						}

					}
					else if(ch=='-'&&term==null)
					{
						// если вначале строки знак минус - это число со знаком минус

						if(char.IsDigit(Expression[current+1])) // на 1 символ вперед заглядываем
						{
							// "-5" at the start of an operand becomes the single constant -5, not
							// a negation node.
							if(ExtractNumber(current+1, out end, out value))
							{
								term = new ValueTerm(-value);
								right = term;
							}
							else
							{
								right = null;
								break;
							}
						}
						else
						{
							if(char.IsLetter(Expression[current+1]))
							{
								// For "-SIN(X)" the minus is remembered in sign and the letter
								// branch negates the node it builds. continue skips the current =
								// end step, which has no meaning here.
								sign = true;
								current++;
								continue;
							}
							else if(Expression[current+1]=='(')
							{
								// For "-(X+1)" the bracket content is parsed from just after the
								// "(" and its whole value is negated. end points past the matching
								// ")".
								term = ParseTerm(Expression, current+2, out end);
								if(term!=null)
								{
									term.InvertSign();
									right = term;
								}
								else
								{
									right = null;
									break;
								}

							}
							else
							{
								right = null;
								break;
							}
						}
						current = end;
					}

					else if(char.IsLetter(ch))// переменная
					{
						string f ="";
						ExtractFunction(current, out end, out f);
						// The argument name gives a placeholder leaf whose value comes from SetX
						// at evaluation time.
						if(f==Arg)
						{
							if(term==null)
							{
								//если первый член еще не определен
								term = new ValueTerm();
								right = term;
							}
							if(oldSign==2)
							{
								term2 = new ValueTerm();
								right = new BinaryTerm(term, term2, new BinaryAction(Div));
								term = right;
								m_Assimptote=true;
								//если был вызван из деления - делим

							}
							else if(oldSign==3) // умножить
							{
								term2 = new ValueTerm();
								right = new BinaryTerm(term, term2, new BinaryAction(Mul));
								term = right;
							}
							else // сложить или вычесть
							{
							}
						}
						else if(f=="SIN")
						{
							// A function name at the very end of the text, with no "(" after it,
							// fails the parse.
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								// The argument is parsed by recursion, which stops at the matching
								// ")" and sets end just past it.
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Sin));
										right = term;
					
									}
									else 
									{
										// If a left term already exists, the function value
										// becomes the right operand and is combined by the pending
										// * or /.
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Sin));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после SIN должна идти (
						} // end case SIN
						else if(f=="COS")
						{
							// This branch and the function branches after it follow the SIN
							// pattern. They differ only in the Math delegate used and in whether
							// m_Assimptote is set.
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Cos));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Cos));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после COS должна идти (
						} // end case COS
						else if(f=="TAN")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							// The flag is set as soon as the name is recognised, before the "(" is
							// checked. TAN, SQRT, ACOS, ASIN, ATAN, LOG and LOG10 all do this.
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Tan));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Tan));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после TAN должна идти (
						} // end case TAN
						else if(f=="ABS")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Abs));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Abs));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после ABS должна идти (
						} // end case ABS
						else if(f=="SINH")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Sinh));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Sinh));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после SINH должна идти (
						} // end case SINH
						else if(f=="COSH")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Cosh));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Cosh));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после COSH должна идти (
						} // end case COSH
						else if(f=="SQRT")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Sqrt));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Sqrt));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после SQRT должна идти (
						} // end case SQRT
						else if(f=="TANH")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Tanh));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Tanh));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после TANH должна идти (
						} // end case TANH
						else if(f=="ACOS")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Acos));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Acos));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после ACOS должна идти (
						} // end case ACOS
						else if(f=="ASIN")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Asin));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Asin));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после ASIN должна идти (
						} // end case ASIN
						else if(f=="ATAN")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Atan));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Atan));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после ATAN должна идти (
						} // end case ATAN
						else if(f=="LOG")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Log));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Log));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после LOG должна идти (
						} // end case LOG
						else if(f=="LOG10")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							m_Assimptote = true;
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Log10));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Log10));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после LOG10 должна идти (
						} // end case LOG10
						else if(f=="EXP")
						{
							if(end>=Expression.Length)
							{
								current = end;
								right=null; break;
							}
							if(Expression[end]=='(')
							{
								Term_Base term3 = ParseTerm(Expression, end+1,out end);
								if(term3 != null)
								{
									if(term==null)
									{
										// если первый член еще не определен
										term = new UnaryTerm(term3, new UnaryAction(System.Math.Exp));
										right = term;
					
									}
									else 
									{
										term2 = new UnaryTerm(term3, new UnaryAction(System.Math.Exp));
										right = term2;
									}
									if(oldSign==2)
									{

										right = new BinaryTerm(term, term2, new BinaryAction(Div));
										term = right;
						

									}
									else if(oldSign==3)
									{
										right = new BinaryTerm(term, term2, new BinaryAction(Mul));
										term = right;
									}

								}
								else  { current = end; right = null; break; }
							}
							else { current = end; right = null; break; } // после EXP должна идти (
						} // end case EXP
						else { current = end;right=null; break; } // бессмысленные буквы в выражении
						// When term was still null, right is the same node as term, so the
						// negation lands on that first operand. "-X*2" becomes Mul(-X, 2) = -2X.
						if(sign) // если перед знаком был знак минус
						{
							// делаем  знак обратний
							if(right!=null) right.InvertSign();
							sign = false;

						}
						// Moves past the name, or past the ")" that closes a function argument.
						current = end;
					} // end letter-case
					else if(IsSign(ch))
					{
						if(ch=='+')
						{
							oldSign = 0;
							// Everything after the plus is parsed in one recursive call, which
							// gives * and / priority over +. "1+2*3" becomes Sum(1, Mul(2,3)) = 7.
							// In "(1+2)*3" the recursive call stops at ")" and passes its end up,
							// so the enclosing bracket call also returns, and the outer loop then
							// applies *3 for 9.
							term2 = ParseTerm(Expression, current+1, out end);
							if(term2!=null)
							{
								current = end;
								right = new BinaryTerm(term, term2, new BinaryAction(Sum));
								term = right;
							}
							else
							{
								right = null;
							}
							break; // всегда выходим после складывания
						}
						else if(ch=='-')
						{
							oldSign = 0;
							// The recursive call starts on the minus itself, so it takes the
							// leading-minus path and negates the next operand. Subtraction is
							// therefore built as addition: "1-2-3" becomes Sum(1, Sum(-2,-3)) =
							// -4.
							term2 = ParseTerm(Expression, current, out end);
							if(term2!=null)
							{
								current = end;
								right = new BinaryTerm(term, term2, new BinaryAction(Sum));
								term = right;
							}
							else
							{
								right = null;
							}

							break; // всегда выходим после складывания со знаком минус
						}
						else if(ch=='/')
						{
							// Only the operator is noted here; the next loop pass reads the
							// divisor.
							oldSign = 2;  // будем делить
							current++;
						}
						else if(ch=='*')
						{
							oldSign = 3; // будем умножат
							current++;
						}
					}
					else if(ch=='(')
					{
						// если обнаружили открывающую скобку - вызываем рекурсивно эту же функцию 
						//для того чтобы определить что в этих скобках
						if(term==null)
						{
							// A bracket at the start of an operand becomes the left term.
							term = ParseTerm(Expression,current+1, out end);
							right = term;
							// a bracket that cannot be parsed fails the whole expression
							if(term==null) break;
						}
						else
						{
							term2 = ParseTerm(Expression, current+1, out end);
							if(term2==null) { right = null; break; }
						}
						current = end;
						if(term2!=null)
						{

							// For "2*(X+1)" oldSign is 3 here, which gives Mul(2, Sum(X,1)).
							if(oldSign==0) right = new BinaryTerm(term, term2, new BinaryAction(Sum));
							else if (oldSign==1) right = new BinaryTerm(term, term2, new BinaryAction(Dif));
							else if (oldSign==2)
							{
								right = new BinaryTerm(term, term2, new BinaryAction(Div));
								m_Assimptote = true;
							}
							else if(oldSign==3) right = new BinaryTerm(term, term2, new BinaryAction(Mul));
							term = right;
						}
						else
						{
						}
					}
					else if(ch==')')
					{
						// конец выражения в скобках - выходим из рекурсии
						end = current+1;
						break;
					}

				}// end while
				// If the loop ran to the end of the text, end keeps the value set by the last
				// extraction or recursive call.
				EndPos = end;
				return right;
			}
			/// <summary>
			/// Quick syntax check run before parsing; an expression that passes it can still fail
			/// in ParseTerm.
			/// </summary>
			private bool IsCorrect()
			{
				// проверка корректности выражения
				// The text is checked as Compile parses it, without spaces.
				string Expr = m_Expression.Replace(" ","").ToUpper();
				if(Expr.Length<1) return false;
				char [] del1={'('};
				char [] del2={')'};
				// Splitting on a character gives one more piece than that character occurs, so
				// equal piece counts mean equal numbers of "(" and ")". Only the counts are
				// compared.
				string[] result1 = Expr.Split(del1);
				string[] result2 = Expr.Split(del2);
				if(result1.Length!=result2.Length) return false; // скобки правильно расставлены
				// A leading "-" is allowed here because the parser reads it as a negative sign.
				if(Expr.StartsWith("+")||Expr.StartsWith("*")||Expr.StartsWith("/")) return false;
				if(Expr.EndsWith("+")||Expr.EndsWith("*")||Expr.EndsWith("/")||Expr.EndsWith("-")) return false;
				// операторы в правильном месте
				if(Expr.IndexOf(";")>=0) return false;
				if(Expr.IndexOf("[")>=0) return false;
				if(Expr.IndexOf("]")>=0) return false;
				if(Expr.IndexOf("{")>=0) return false;
				if(Expr.IndexOf("}")>=0) return false;
				if(Expr.IndexOf("`")>=0) return false;
				if(Expr.IndexOf("~")>=0) return false;
				if(Expr.IndexOf("!")>=0) return false;
				if(Expr.IndexOf("@")>=0) return false;
				if(Expr.IndexOf("#")>=0) return false;
				if(Expr.IndexOf("$")>=0) return false;
				if(Expr.IndexOf("&")>=0) return false;
				if(Expr.IndexOf("<")>=0) return false;
				if(Expr.IndexOf(">")>=0) return false;
				if(Expr.IndexOf("=")>=0) return false;
				if(Expr.IndexOf("|")>=0) return false;
				if(Expr.IndexOf("?")>=0) return false;
				if(Expr.IndexOf("^")>=0) return false;
				// исключили непотребства
				
				// проверим на присутствие символов подрят
				for(int i=0;i<Expr.Length-1;i++)
				{
					char ch = Expr[i];
					char ch2 = Expr[i+1];
					// "X*-2" is rejected here, because * and - are adjacent.
					if(IsSign(ch)&&IsSign(ch2)) return false; // 2 знака подряд не бывает
					// Implicit multiplication such as "2X" is rejected, so it must be written
					// "2*X".
					if(char.IsDigit(ch)&&char.IsLetter(ch2)) return false; // цифра не пишется подряд с буквой
					if(ch=='('&&(ch2=='+'||ch2=='/'||ch2=='*')) return false; // не может за ( идти знак плюс умножить или разделить
					if(ch2==')'&&(ch=='+'||ch=='/'||ch=='*'||ch=='-')) return false; // и перед ) не могут

				}
				return true;
			}
			/// <summary>
			/// The setter stores the raw text in both fields. Compile later replaces m_InternalExp
			/// with its normalised form.
			/// </summary>
			public string Expression
			{
				get {return this.m_Expression;}
				set{ m_Expression = m_InternalExp=value;}
			}
			private string m_Expression="";
			private string m_InternalExp="";
			public bool Compile()
			{
				
				if(!IsCorrect()) return false;

				int pos = 0;
				char [] delim ={' '};
				// Splitting on spaces and joining the pieces again removes every space.
				string[] parse = m_Expression.Split(delim);
				string Expr ="";
				for(int i=0; i<parse.Length;i++) Expr+=parse[i];
				// Cleared before parsing because ParseTerm only ever sets the flag, on division and
				// on TAN, SQRT, ACOS, ASIN, ATAN, LOG and LOG10.
				m_Assimptote = false;
				// ExtractNumber and ExtractFunction read m_InternalExp by index, so it must hold
				// exactly the string passed to ParseTerm, with spaces removed and upper-cased.
				m_InternalExp= Expr.ToUpperInvariant();
				m_term = ParseTerm(m_InternalExp,0,out pos);
				// A failed parse leaves m_term null, so Evaluate then returns 0.
				m_bCompiled = (m_term!=null);

				return m_bCompiled;
			}
			public bool IsCompiled
			{
				get{return this.m_bCompiled;}
			}
			/// <summary>
			/// Returns 0 while no tree exists.
			/// </summary>
			public double Evaluate(double X)
			{
				double result=0;
				if(m_term!=null)
				{
					// The argument must reach the leaves before the tree is evaluated, because
					// placeholder leaves read only the stored value.
					m_term.SetX(X);
					result = m_term.Evaluate();	
				}
				return result;
			}
			public string Argument{get{return this.m_sArg;}set{m_sArg=value;}}
			private string m_sArg="X";
			private Term_Base m_term=null;
			private bool m_bCompiled=false;
			/// <summary>
			/// Starts as true and is cleared, then possibly set again, on each Compile.
			/// </summary>
			private bool m_Assimptote =true;
			public bool Assimptote{ get{ return m_Assimptote;} set{ m_Assimptote = value;}}
		} // Менеджер задач
		#endregion

		#region Managed member fields
		/// <summary>
		/// Expression for a chart of y as a function of x.
		/// </summary>
		private TermManager m_Direct = new TermManager();
		/// <summary>
		/// Parametric x(t). It is sampled over the same parameter values as m_ParametricY.
		/// </summary>
		private TermManager m_ParametricX = new TermManager();
		private TermManager m_ParametricY = new TermManager();
		/// <summary>
		/// Polar radius as a function of the angle t.
		/// </summary>
		private TermManager m_Polar = new TermManager();
		/// <summary>
		/// m_A and m_B are the sampling interval for x or t, -1..1 by default.
		/// </summary>
		private double m_A = -1;
		private double m_B = 1;
		private ChartType m_ChartType = ChartType.Direct;
		#endregion
		/// <summary>
		/// Receives the sampled arrays and draws them into m_bitmap.
		/// </summary>
		private MathChart m_chart = new MathChart();

		
		#region Compiling Methods
		/// <summary>
		/// Only the expressions of the current chart type are compiled. On success the points are
		/// resampled, the chart's asymptote flag is set and the picture is redrawn.
		/// </summary>
		public bool Compile()
		{

			// Компилируем выражения, чтобы убедиться, что они корректны
			bool res = false;
			bool assym = false;
			if(m_ChartType == ChartType.Direct)
			{
				res = m_Direct.Compile();
				assym = m_Direct.Assimptote;
			}
			else if(m_ChartType == ChartType.Parametric)
			{
				// Because && short-circuits, Y is not compiled when X fails.
				res = m_ParametricX.Compile()&&m_ParametricY.Compile();
				assym = m_ParametricX.Assimptote || m_ParametricY.Assimptote;
			}
			else
			{
				res = m_Polar.Compile();
				assym = m_Polar.Assimptote;
			}
			if(res) 
			{
				SetupArray();
				m_chart.Assimptote = assym;
				// The picture is drawn at once, as no Paint may follow the compile.
				RePaint();
			}

			return res;
		}
		#endregion 

		#region Getting And Seting information about chart
		public string GetDirect()
		{
			// возвращает выражение для графика декартовой системы
			return m_Direct.Expression;
		}
		/// <summary>
		/// Only stores the text and selects the chart type; the chart keeps its old points until
		/// Compile.
		/// </summary>
		public void SetDirect(string Expression)
		{
			// устанавливает выражение для графика декартовой системы
			// УВЯЗКА m_Direct.Expression
			m_Direct.Expression = Expression;
			// и установка типа графика
			m_chart.chartType = ChartType.Direct;
			m_ChartType = ChartType.Direct;

		}
		/// <summary>
		/// Changing A or B takes effect at the next Compile or resize, when SetupArray samples
		/// again.
		/// </summary>
		public double A
		{
			get { return this.m_A;}
			set { m_A = value;}
		}
		public double B
		{
			get { return this.m_B;}
			set { m_B = value;}
		}
		public string GetParameterX()
		{
			return m_ParametricX.Expression;
		}
		public string GetParameterY()
		{
			return m_ParametricY.Expression;
		}
		public void SetParamertic(string ExpressionX, string ExpressionY)
		{
			// УВЯЗКИ
			m_ParametricX.Expression = ExpressionX;
			m_ParametricY.Expression = ExpressionY;
			m_chart.chartType = ChartType.Parametric;
			m_ChartType = ChartType.Parametric;
		}
		public string GetPolar()
		{
			return m_Polar.Expression;
		}
		public void SetPolar(string Expression)
		{
			// УВЯЗКА
			m_Polar.Expression=Expression;
			m_chart.chartType = ChartType.Polar;
			m_ChartType = ChartType.Polar;
		}
		#endregion


		#region Getting  And Seting information about Appearance
		/// <summary>
		/// Each appearance setter redraws at once through Render, using the points already stored.
		/// Before a bitmap exists nothing is drawn.
		/// </summary>
		public System.Drawing.Color ColorChart
		{
			get {return m_chart.ColorChart;}
			set { m_chart.ColorChart = value;Render();}
		}
		public System.Drawing.Color ColorGrid
		{
			get {return m_chart.ColorGrid;}
			set { m_chart.ColorGrid = value;Render();}
		}
		public System.Drawing.Color ColorAxis
		{
			get { return m_chart.ColorAxis;}
			set { m_chart.ColorAxis = value;Render();}
		}
		public System.Drawing.Color ColorBack
		{
			get { return m_chart.ColorBack;}
			set { m_chart.ColorBack = value;Render();}
		}
		public int ChartWidth
		{	
			get { return m_chart.ChartWidth;}
			set { m_chart.ChartWidth = value; Render();}
		}
		public int ChartQuality
		{
			get { return m_chart.ChartQuality;}
			set { m_chart.ChartQuality = value; Render();}
		}
		public bool Gradient
		{
			get {return m_chart.Gradient;}
			set { m_chart.Gradient= value;RePaint();}
		}
		#endregion
		

		#region Managed of Render Graph
		/// <summary>
		/// Public entry to Render.
		/// </summary>
		public void RePaint()
		{
			Render();
		}
		/// <summary>
		/// Sized to the whole control and replaced on each resize. It is null until a resize with a
		/// positive size.
		/// </summary>
		private 	System.Drawing.Bitmap m_bitmap =null;

		#endregion

		#region Saving Operations
		/// <summary>
		/// Type 0 to 4 selects BMP, JPEG, GIF, TIFF or PNG, and any other value saves BMP. The
		/// method returns false when no bitmap exists or Save throws.
		/// </summary>
		public bool SaveChart(string Path, int Type)
		{
			// Сохранение графика в формат, определенный параметром Type (0-5)
			// Path - полный путь к файлу именно file.ext
			if(m_bitmap==null) return false;
			try
			{
				if(Type==0) m_bitmap.Save(Path,System.Drawing.Imaging.ImageFormat.Bmp);
				else if(Type==1) m_bitmap.Save(Path,System.Drawing.Imaging.ImageFormat.Jpeg);
				else if(Type==2) m_bitmap.Save(Path,System.Drawing.Imaging.ImageFormat.Gif);
				else if(Type==3) m_bitmap.Save(Path,System.Drawing.Imaging.ImageFormat.Tiff);
				else if(Type==4) m_bitmap.Save(Path,System.Drawing.Imaging.ImageFormat.Png);
				else m_bitmap.Save(Path,System.Drawing.Imaging.ImageFormat.Bmp);
			}
			catch
			{
				return false;
			}

			return true;
		}
		#endregion

		#region Calculate Points and Managed Drawing Process
		/// <summary>
		/// Fills MathChart with coordinate arrays for the active chart type. It reads MathChart's
		/// work area and offsets, so it must run after SetupSize.
		/// </summary>
		private void SetupArray()
		{
			if(m_ChartType==ChartType.Direct)
			{
				if(m_Direct.IsCompiled)
				{
					int StepX = m_chart.WorkWidth; 
					// One sample per two pixels of width. A WorkWidth of 400 gives 200 points,
					// spaced (B-A)/199 apart, so with A=-1 and B=1 they run from exactly -1 to
					// exactly 1.
					int nPtCount = StepX/2;
					double [] Xarray = new double[nPtCount];
					double [] Yarray = new double[nPtCount];
					for(int i=0;i<nPtCount;i++)
					{
						Xarray[i] = ((m_B-m_A)/(nPtCount-1))*i+m_A;
						Yarray[i] = m_Direct.Evaluate(Xarray[i]);					
					}
					m_chart.SetArrays(Xarray, Yarray);
				}
				else
				{
					m_chart.SetArrays(null, null);
				}
			}
			else if(m_ChartType==ChartType.Parametric)
			{
				int w = m_chart.WorkWidth;
				int h = m_chart.WorkHeight;
				int nStep = 100;
				double X,x,y,xx,yy,r;
				// The sample at A seeds the bounding box, which is why the loop below starts at
				// i=1.
				double maxx =  m_ParametricX.Evaluate(m_A);
				double minx =  maxx;
				double maxy = m_ParametricY.Evaluate(m_A);
				double miny = maxy;
				int i;
				for(i=1;i<nStep;i++)
				{
					// вычисляем габариты
					X = ((m_B-m_A)/(nStep-1))*i+m_A;
					x = m_ParametricX.Evaluate(X);
					y = m_ParametricY.Evaluate(X);
					if(x>maxx) maxx = x;
					if(x<minx) minx = x;
					if(y>maxy) maxy = y;
					if(y<miny) miny = y;
				}

				nStep = 100;
				// A flat box in either direction would make the pixel scale divide by zero.
				// Refinement is then skipped and 100 samples are kept.
				if(maxx!=minx && maxy!=miny)
				while(true)
				{
					
					r=0;
					for(i=0;i<nStep-1;i++)
					{
						// вычисляем габариты
						X = ((m_B-m_A)/(nStep-1))*i+m_A;
						x = m_ParametricX.Evaluate(X);
						y = m_ParametricY.Evaluate(X);
						// Maps a curve point into pixels, stretching the bounding box over the w
						// by h work area offset by SX and SY.
						xx = w/(maxx-minx)*(x-minx)+m_chart.SX;
						yy = h/(maxy-miny)*(y-miny)+m_chart.SY;
						X = ((m_B-m_A)/(nStep-1))*(i+1)+m_A;
						x = m_ParametricX.Evaluate(X);
						y = m_ParametricY.Evaluate(X);
						double  xxx = w/(maxx-minx)*(x-minx)+m_chart.SX;
						double yyy = h/(maxy-miny)*(y-miny)+m_chart.SY;
						double rr = System.Math.Max(System.Math.Abs(xxx-xx), System.Math.Abs(yyy-yy));
						if(rr>r) r = rr;

					}
					// r is the largest jump between neighbouring samples in either pixel
					// direction. While it exceeds 4 pixels the count doubles: 100, 200, 400, 800,
					// then 1600, where the nStep<1024 test stops it.
					if(r > 4 && nStep<1024) nStep*=2;
					else break;
				}
				double [] Xarray = new double[nStep];
				double [] Yarray = new double[nStep];
				for(i=0; i<nStep; i++)
				{
					// The final arrays hold curve coordinates, not pixels. Every sample is
					// evaluated again at the chosen count.
					X = ((m_B-m_A)/(nStep-1))*i+m_A;

					Xarray[i] = m_ParametricX.Evaluate(X);
					Yarray[i] = m_ParametricY.Evaluate(X);
					
				}
				m_chart.SetArrays(Xarray, Yarray);
			}
			else
			{
				int w = m_chart.WorkWidth;
				int h = m_chart.WorkHeight;
				int nStep = 100;
				double t, r, xx,yy,xxx,yyy;
				// Seeded with the extreme doubles so the first sample always sets the box.
				double maxx = System.Double.MinValue;
				double minx = System.Double.MaxValue;
				double maxy = System.Double.MinValue;
				double miny = System.Double.MaxValue;
				double x,y,a,k;
				int i,j;
				for(i=0;i<nStep;i++)
				{
					// вычисляем габариты
					t = ((m_B-m_A)/(nStep-1))*i+m_A;
					r = m_Polar.Evaluate(t);

					
						// генерируем точки для параметрического графика
						// вычислим координаты точки
						a = 0;
						// With a fixed at 0 this is x = r·cos t, y = r·sin t. For t = π/2 and r =
						// 2 the point is (0, 2).
						x = System.Math.Cos(t)*r-System.Math.Sin(t)*a;
						y = System.Math.Sin(t)*r+System.Math.Cos(t)*a;
					
					if(x>maxx) maxx = x;
					if(x<minx) minx = x;
					if(y>maxy) maxy = y;
					if(y<miny) miny = y;
				}
				nStep = 100;
				if(maxx!=minx && maxy!=miny)
				while(true)
				{
					
					k=0;
					for(j=0;j<nStep-1;j++)
					{
						// вычисляем габариты
						t = ((m_B-m_A)/(nStep-1))*j+m_A;
						r = m_Polar.Evaluate(t);
						// генерируем точки для параметрического графика
						// вычислим координаты точки
						a = 0;
						x = System.Math.Cos(t)*r-System.Math.Sin(t)*a;
						y = System.Math.Sin(t)*r+System.Math.Cos(t)*a;

						xx = w/(maxx-minx)*(x-minx)+m_chart.SX;
						yy = h/(maxy-miny)*(y-miny)+m_chart.SY;
						t = ((m_B-m_A)/(nStep-1))*(j+1)+m_A;
						r = m_Polar.Evaluate(t);
						// вычислим координаты точки
						a = 0;
						x = System.Math.Cos(t)*r-System.Math.Sin(t)*a;
						y = System.Math.Sin(t)*r+System.Math.Cos(t)*a;
						
						xxx = w/(maxx-minx)*(x-minx)+m_chart.SX;
						yyy = h/(maxy-miny)*(y-miny)+m_chart.SY;
						double kkk = System.Math.Max(System.Math.Abs(xxx-xx), System.Math.Abs(yyy-yy));
						if(kkk>k) k = kkk;

					}
					// The same 4-pixel threshold and doubling limit as for the parametric curve.
					if(k > 4 && nStep<1024) nStep*=2;
					else break;
				}
				double [] Xarray = new double[nStep];
				double [] Yarray = new double[nStep];
				for(i=0; i<nStep; i++)
				{
					t = ((m_B-m_A)/(nStep-1))*i+m_A;
					r = m_Polar.Evaluate(t);
					
					
					a = 0;
					x = t;
						
					Xarray[i] = System.Math.Cos(x)*r-System.Math.Sin(x)*a;
					Yarray[i] = System.Math.Sin(x)*r+System.Math.Cos(x)*a;
				}
				m_chart.SetArrays(Xarray, Yarray);
			}
		}
		#endregion


		#region Event Management



		/// <summary>
		/// Fixes the argument names: x for the direct chart and t for the others. Docking makes the
		/// picture box follow the control's size.
		/// </summary>
		private void MathChart2D_Load(object sender, System.EventArgs e)
		{
			pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            
			m_Direct.Argument = "x";
			m_ParametricX.Argument  = m_ParametricY.Argument = "t";
			m_Polar.Argument = "t";
			m_chart.chartType = m_ChartType;
		}

		/// <summary>
		/// Draws the stored points into m_bitmap and shows it in the picture box. Without a bitmap
		/// it does nothing.
		/// </summary>
		private void Render()
		{
			if(m_bitmap==null) return;

			System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(m_bitmap);
			m_chart.Render(ref gr);
			gr.Dispose();
			pictureBox1.Image = this.m_bitmap;

		}
		
		/// <summary>
		/// The bitmap is sized to the control, not the picture box. SetupSize runs before
		/// SetupArray because the point count and pixel scale depend on the work area.
		/// </summary>
		private void pictureBox1_SizeChanged(object sender, System.EventArgs e)
		{
			m_bitmap = null;
			if(this.Width>0 && this.Height>0)
			{
				// 32 bits a pixel: libgdiplus shows no 24-bit image on an X11 screen.
				m_bitmap = new System.Drawing.Bitmap(this.Width, this.Height, 
					System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				m_chart.SetupSize(this.Width, this.Height);
				SetupArray();
			}
		}

		
		/// <summary>
		/// Each paint of the control redraws the bitmap from the stored arrays.
		/// </summary>
		private void MathChart2D_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Render();
		}
		// Класс описывает делегат события MouseMove
		public delegate void ChartMouseMove(double X, double Y);
		// Класс описывает делегат сообщения MouseLeave
		public delegate void ChartMouseLeave();

		/// <summary>
		/// Subscriber lists behind the two public events. They are null while nobody is subscribed.
		/// </summary>
		private ChartMouseMove m_MouseMoveHandler;
		private ChartMouseLeave m_MouseLeaveHandler;
		/// <summary>
		/// add and remove lock on the control, so concurrent subscriptions do not lose handlers.
		/// </summary>
		public event ChartMouseMove OnChartMouseMove
		{
			add
			{
				lock(this)
				{
					m_MouseMoveHandler +=value;
				}
			}
			remove
			{
				lock(this)
				{
					m_MouseMoveHandler-=value;
				}
			}
		}
		/// <summary>
		/// Converts picture pixels to chart coordinates. Subscribers are called only when
		/// GetRealPoint returns true.
		/// </summary>
		private void RaiseMouseMoveEvent(int X, int Y)
		{
			if(m_MouseMoveHandler!=null)
			{
				double x=0;
				double y=0;
				if(m_chart.GetRealPoint(X,Y,out x, out  y)) m_MouseMoveHandler(x,y);

			}
		}
		public event ChartMouseLeave OnChartMouseLeave
		{
			add
			{
				lock(this)
				{
					m_MouseLeaveHandler +=value;
				}
			}
			remove
			{
				lock(this)
				{
					m_MouseLeaveHandler-=value;
				}
			}
		}
		/// <summary>
		/// Raised when the pointer leaves the picture box.
		/// </summary>
		private void RaiseMouseLeaveEvent()
		{
			if(m_MouseLeaveHandler!=null) m_MouseLeaveHandler();
		}

		
		/// <summary>
		/// Picture box coordinates are used because the picture fills the control.
		/// </summary>
		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			RaiseMouseMoveEvent(e.X, e.Y);
		}

		private void pictureBox1_MouseLeave(object sender, System.EventArgs e)
		{
			RaiseMouseLeaveEvent();
		}
		#endregion
	}
}

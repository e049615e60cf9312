# Stand-in for an Analysis Services server: XMLA over HTTP on 127.0.0.1, answering from the sample cube below.
import collections, re, socket, sys, threading, time, types, uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

# the sample cube: each fact row is (category, year, amount, quantity); a partition holds the rows of one year
CATALOG, CUBE, MG = 'Sample', 'Sales', 'Sales'
HIERARCHIES = [('Product', 'Category', ['Bikes', 'Clothing', 'Accessories']), ('Date', 'Year', ['2023', '2024'])]
MEASURE_NAMES = ['Amount', 'Quantity']
PARTITIONS = [('Sales 2023', 1, '2023'), ('Sales 2024', 1, '2024')]  # name, column, value
FACTS = [('Bikes', '2023', 1200, 2), ('Bikes', '2023', 2500, 4), ('Bikes', '2024', 3100, 5), ('Bikes', '2024', 900, 1),
         ('Clothing', '2023', 150, 6), ('Clothing', '2023', 80, 3), ('Clothing', '2024', 210, 7), ('Clothing', '2024', 95, 4),
         ('Accessories', '2023', 40, 8), ('Accessories', '2024', 65, 10), ('Accessories', '2024', 30, 5), ('Accessories', '2024', 12.5, 1)]
SERVER = socket.gethostname()


class Fault(Exception):
    pass


class CalcError(Exception):
    pass


class Member:
    def __init__(self, hier, uname, caption, level, lnum, key=None, expr=None):
        self.hier, self.uname, self.caption, self.level, self.lnum, self.key, self.expr = hier, uname, caption, level, lnum, key, expr
        self.children = []


class Hier:
    def __init__(self, dim, name=None, column=None):
        self.dim, self.name, self.column, self.members = dim, name, column, []
        self.uname = '[%s].[%s]' % (dim, name) if name else '[%s]' % dim


# the cube; NAMES maps lower-case unique names and their aliases to hierarchies, members and levels ('level' nodes)
MEASURES = Hier('Measures')
MEASURES.members = [Member(MEASURES, '[Measures].[%s]' % n, n, '[Measures].[MeasuresLevel]', 0, len(HIERARCHIES) + i)
                    for i, n in enumerate(MEASURE_NAMES)]
MEASURES.default = MEASURES.members[0]
HIERS, LEVELS = [], [(MEASURES, 'MeasuresLevel', 0, MEASURES.members)]
for column, (dimension, name, keys) in enumerate(HIERARCHIES):
    h = Hier(dimension, name, column)
    h.default = Member(h, h.uname + '.[All]', 'All', h.uname + '.[(All)]', 0)
    leaf = '%s.[%s]' % (h.uname, h.name)
    h.members = h.default.children = [Member(h, '%s.&[%s]' % (h.uname, v), v, leaf, 1, v) for v in keys]
    HIERS.append(h)
    LEVELS += [(h, '(All)', 0, [h.default]), (h, h.name, 1, h.members)]
HIERS.append(MEASURES)
NAMES = {('%s.[%s]' % (h.uname, n)).lower(): ('level', ms) for h, n, _, ms in LEVELS}
NAMES.update({('%s.%s[%s]' % (a, k, m.key)).lower(): m for h in HIERS[:-1] for m in h.members for a in (h.uname, m.level) for k in ('', '&')})
NAMES.update({x.uname.lower(): x for h in HIERS for x in [h, h.default] + h.members})

# trace: the last events, each (id, class, subclass, text, duration ms, object name, object path)
TRACE, TRACE_LOCK, TRACE_ID = collections.deque(maxlen=500), threading.Lock(), [0]


def trace(cls, sub='', text='', start=None, obj='', path=''):
    with TRACE_LOCK:
        TRACE_ID[0] += 1
        TRACE.append((TRACE_ID[0], cls, sub, text, int(round(ms(start))) if start else 0, obj, path))


def ms(start):
    return (time.perf_counter() - start) * 1000.0


# MDX parser; nodes are tuples (kind, ...)
TOKEN = re.compile(r"\s+|--[^\n]*|//[^\n]*|/\*.*?\*/|(&?\[(?:[^\]]|\]\])*\])|(\d+(?:\.\d*)?(?:[eE][-+]?\d+)?)"
                   r"|('(?:[^']|'')*'|\"(?:[^\"]|\"\")*\")|([A-Za-z_]\w*)|(<=|>=|<>|[-+*/(){},.=<>;])", re.S)
SUFFIXES = {'MEMBERS', 'CHILDREN', 'NAME', 'CURRENTMEMBER', 'ITEM'}
AXES = ['COLUMNS', 'ROWS', 'PAGES']


class Parser:
    def __init__(self, text):
        self.tokens, self.pos, pos = [], 0, 0
        while pos < len(text):
            m = TOKEN.match(text, pos)
            if not m:
                raise Fault("Query: Syntax error near '%s'." % text[pos:pos + 20])
            pos = m.end()
            self.tokens += [(kind, value) for kind, value in zip('bnswo', m.groups()) if value is not None]
        self.tokens.append(('e', ''))

    def peek(self, ahead=0):
        return self.tokens[min(self.pos + ahead, len(self.tokens) - 1)]

    def next(self):
        self.pos += 1
        return self.tokens[self.pos - 1]

    def kw(self, *words):
        if self.peek()[0] in 'wo' and self.peek()[1].upper() in words:
            return self.next()[1].upper()

    def need(self, words):
        for word in words.split():
            if not self.kw(word):
                raise Fault("Query: Syntax error: expected %s but found '%s'." % (word, self.peek()[1] or 'the end'))

    def statement(self):
        word = self.kw('WITH', 'SELECT', 'CREATE', 'DROP', 'ALTER')
        if word == 'WITH':
            defs = self.definitions()
            self.need('SELECT')
            result = self.select(defs)
        elif word == 'SELECT':
            result = self.select([])
        elif word == 'CREATE' and self.kw('SUBCUBE'):
            result = ('subcube', self.name(), self.need('AS ( SELECT') or self.select([]))
            self.need(')')
        elif word == 'CREATE':
            self.kw('SESSION')
            result = ('create', self.definitions())
        elif word == 'DROP':
            result = ('drop', self.need('SUBCUBE') or self.name())
        elif word == 'ALTER':
            result = ('alter', self.need('CUBE') or self.name(), self.need('UPDATE DIMENSION') or self.name(),
                      self.need(', DEFAULT_MEMBER =') or self.expr())
        else:
            raise Fault("Query: The statement could not be read near '%s'." % self.peek()[1])
        self.kw(';')
        if self.peek()[0] != 'e':
            raise Fault("Query: Syntax error near '%s'." % self.peek()[1])
        return result

    def definitions(self):
        defs = []
        while self.peek()[1].upper() in ('MEMBER', 'SET'):
            kind, name = self.next()[1].upper(), self.name()
            self.need('AS')
            defs.append((kind, name, self.expr()))
            while self.kw(','):  # FORMAT_STRING = ... and the like are ignored
                self.next()
                self.need('=')
                self.expr()
        if not defs:
            raise Fault('Query: Syntax error: expected MEMBER or SET.')
        return defs

    def name(self):
        parts = []
        while True:
            kind, text = self.next()
            if kind not in 'bw':
                raise Fault("Query: Syntax error: expected a name but found '%s'." % text)
            parts.append(text if kind == 'b' else '[%s]' % text)
            if self.peek()[1] != '.' or self.peek(1)[0] not in 'bw' or self.peek(1)[1].upper() in SUFFIXES:
                return parts
            self.next()

    def select(self, defs):
        axes = []
        while True:
            nonempty = bool(self.kw('NON')) and not self.need('EMPTY')
            s = self.expr()
            self.need('ON')
            kind, text = self.next()
            if kind == 'n':
                number = int(float(text))
            elif text.upper() in AXES:
                number = AXES.index(text.upper())
            else:
                raise Fault("Query: Syntax error: unknown axis '%s'." % text)
            axes.append((number, nonempty, s))
            if not self.kw(','):
                break
        self.need('FROM')
        cube = self.name()
        return ('select', defs, axes, cube, self.expr() if self.kw('WHERE') else None)

    def expr(self, level=0):
        ops = [('OR',), ('AND',), ('=', '<>', '<', '>', '<=', '>='), ('+', '-'), ('*', '/')]
        if level == len(ops):
            return self.unary()
        left = self.expr(level + 1)
        while True:
            op = self.kw(*ops[level])
            if not op:
                return left
            left = ('op', op, left, self.expr(level + 1))

    def unary(self):
        if self.kw('-'):
            return ('op', '-', ('value', 0.0), self.unary())
        if self.kw('NOT'):
            return ('not', self.unary())
        node = self.primary()
        while self.peek()[1] == '.' and self.peek(1)[1].upper() in SUFFIXES:
            self.next()
            name = self.next()[1].upper()
            node = ('suffix', name, node, self.list(')') if self.kw('(') else [])
        return node

    def primary(self):
        kind, text = self.peek()
        if kind in 'ns' or text.upper() == 'NULL':
            self.next()
            return ('value', float(text) if kind == 'n' else text[1:-1].replace(text[0] * 2, text[0]) if kind == 's' else None)
        if self.kw('('):
            items = self.list(')')
            return items[0] if len(items) == 1 else ('tuple', items)
        if self.kw('{'):
            return ('set', self.list('}'))
        if kind == 'w' and self.peek(1)[1] == '(':
            self.pos += 2
            return ('fn', text.upper(), self.list(')'))
        return ('name', self.name())

    def list(self, close):
        items = []
        if not self.kw(close):
            items.append(self.expr())
            while self.kw(','):
                items.append(self.expr())
            self.need(close)
        return items


class Query:
    def __init__(self, session):
        self.session = session
        self.members, self.sets = dict(session.members), dict(session.sets)
        self.partitions = {}

    def define(self, defs, into):
        for kind, parts, node in defs:
            parts = strip_cube(parts)
            uname = '.'.join(parts)
            if kind == 'SET':
                into.sets[uname.lower()] = node
                continue
            hier = lookup(self, parts[:-1]) if len(parts) > 1 else None
            if not isinstance(hier, Hier):
                raise Fault("The calculated member '%s' must name a hierarchy." % uname)
            into.members[uname.lower()] = Member(hier, uname, parts[-1][1:-1].replace(']]', ']'), hier.default.level, 0, None, node)

    def base(self):
        return {**{h: h.default for h in HIERS}, **self.session.defaults}

    def allowed(self, member):
        keys = self.session.subcube.get(member.hier)
        if member.key is None:
            return keys
        return {member.key} & keys if keys is not None else {member.key}

    def visible(self, members):
        return [m for m in members if m.key is None or self.allowed(m)]

    def read(self, coords):
        """Facts of a cell; partitions are read (and traced) once per query."""
        filters = {h: self.allowed(coords[h]) for h in HIERS if h is not MEASURES}
        keys = {h.column: k for h, k in filters.items()}
        wanted = [p for p in PARTITIONS if keys.get(p[1]) is None or p[2] in keys[p[1]]]
        missing = [p for p in wanted if p[0] not in self.partitions]
        if missing:
            start = time.perf_counter()
            for name, column, value in missing:
                t = time.perf_counter()
                self.partitions[name] = [f for f in FACTS if f[column] == value]
                trace('ProgressReportEnd', '', "Started reading data from the '%s' partition." % name, t, name,
                      '%s.%s.%s.%s.%s' % (SERVER, CATALOG, CUBE, MG, name))
            text = '\n'.join('Dimension %d [%s]  [%s]:%s' % (i, h.dim, h.name, ' '.join('[%s]' % v for v in sorted(k)) if k else '*')
                             for i, (h, k) in enumerate(filters.items()))
            trace('QuerySubcubeVerbose', 'SubcubeVerboseEnd', text + '\nMeasure group: ' + MG, start, MG,
                  '%s.%s.%s.%s' % (SERVER, CATALOG, CUBE, MG))
        rows = [f for p in wanted for f in self.partitions[p[0]]]
        return [f for f in rows if all(k is None or f[c] in k for c, k in keys.items())]

    def cell(self, coords):
        for h in HIERS[::-1]:
            if coords[h].expr is not None:
                return scalar(self, coords[h].expr, coords)
        values = [f[coords[MEASURES].key] for f in self.read(coords)]
        return sum(values) if values else None


def strip_cube(parts):
    return parts[1:] if len(parts) > 1 and parts[0].lower() == '[%s]' % CUBE.lower() else parts


def lookup(q, parts):
    parts = strip_cube(parts)
    key = '.'.join(parts).lower()
    for table in (q.members, q.sets, NAMES):
        if key in table:
            return table[key]
    raise Fault("The member '%s' was not found in the cube '%s'." % ('.'.join(parts), CUBE))


def evaluate(q, node, coords):
    """A number, string, None (empty), member, tuple, list of tuples (a set) or hierarchy."""
    if q.session.cancelled:
        raise Fault('The operation was cancelled.')
    kind = node[0]
    if kind == 'value':
        return node[1]
    if kind == 'level':
        return [(m,) for m in q.visible(node[1])]
    if kind == 'name':
        found = lookup(q, node[1])
        return evaluate(q, found, coords) if isinstance(found, tuple) else found
    if kind == 'tuple':
        items = [evaluate(q, n, coords) for n in node[1]]
        if not all(isinstance(m, Member) for m in items):
            raise CalcError('A tuple may only hold members')
        return tuple(items)
    if kind == 'set':
        return [t for n in node[1] for t in setof(q, n, coords)]
    if kind == 'suffix':
        return suffix(q, node[1], evaluate(q, node[2], coords), node[3], coords)
    if kind == 'fn':
        return function(q, node[1], node[2], coords)
    if kind == 'not':
        return not bool(scalar(q, node[1], coords))
    return operate(node[1], scalar(q, node[2], coords), scalar(q, node[3], coords))


def setof(q, node, coords):
    value = evaluate(q, node, coords)
    value = coords[value] if isinstance(value, Hier) else value
    value = [(value,)] if isinstance(value, Member) else [value] if isinstance(value, tuple) else value
    if not isinstance(value, list):
        raise CalcError('A set was expected')
    return value


def at(coords, t):
    return {**coords, **{m.hier: m for m in t}}


def scalar(q, node, coords):
    value = evaluate(q, node, coords)
    value = () if isinstance(value, Hier) else (value,) if isinstance(value, Member) else value
    if isinstance(value, tuple):
        return q.cell(at(coords, value))
    if isinstance(value, list):
        raise CalcError('A value was expected but a set was found')
    return value


def number(v):
    if isinstance(v, str):
        raise CalcError("The string '%s' is not a number" % v)
    return v


def operate(op, a, b):
    if op in ('OR', 'AND'):
        return bool(a or b) if op == 'OR' else bool(a and b)
    if op in ('=', '<>', '<', '>', '<=', '>='):
        a, b = 0 if a is None else a, 0 if b is None else b
        if isinstance(a, str) != isinstance(b, str):
            a, b = str(a), str(b)
        return {'=': a == b, '<>': a != b, '<': a < b, '>': a > b, '<=': a <= b, '>=': a >= b}[op]
    if op == '+' and (isinstance(a, str) or isinstance(b, str)):
        return ('' if a is None else str(a)) + ('' if b is None else str(b))
    if a is None and b is None:
        return None
    if op in ('+', '-'):
        return number(a or 0) + number(b or 0) * (1 if op == '+' else -1)
    if op == '*':
        return None if a is None or b is None else number(a) * number(b)
    if not b:
        raise CalcError('Division by zero')
    return None if a is None else number(a) / number(b)


def suffix(q, name, value, args, coords):
    if name == 'MEMBERS' and isinstance(value, (Hier, list)):
        return value if isinstance(value, list) else [(m,) for m in ([] if value is MEASURES else [value.default]) + q.visible(value.members)]
    if name == 'CHILDREN' and isinstance(value, (Hier, Member)):
        return [(m,) for m in q.visible(getattr(value, 'default', value).children)]
    if name == 'CURRENTMEMBER' and isinstance(value, Hier):
        return coords[value]
    if name == 'ITEM':
        index = int(number(scalar(q, args[0], coords))) if args else 0
        items = list(value) if isinstance(value, tuple) else setof(q, ('value', value), coords)
        if not 0 <= index < len(items):
            raise CalcError('Item index %d is out of range' % index)
        return items[index]
    if name == 'NAME':
        items = value if isinstance(value, tuple) else (value,)
        if all(isinstance(m, (Member, Hier)) for m in items):
            return ', '.join(m.caption if isinstance(m, Member) else m.name or m.dim for m in items)
    raise CalcError('.%s cannot be used here' % name.capitalize())


def function(q, name, args, coords):
    if name == 'SUM' and args:
        values = [scalar(q, args[1], at(coords, t)) if len(args) > 1 else q.cell(at(coords, t)) for t in setof(q, args[0], coords)]
        values = [number(v) for v in values if v is not None]
        return sum(values) if values else None
    if name == 'FILTER' and len(args) == 2:
        return [t for t in setof(q, args[0], coords) if bool(scalar(q, args[1], at(coords, t)))]
    raise CalcError('The function %s is not supported by this server' % name)


def check_cube(parts):
    if len(parts) != 1 or parts[0].lower() != '[%s]' % CUBE.lower():
        raise Fault("The cube '%s' was not found in the database '%s'." % ('.'.join(parts), CATALOG))


def axes_of(q, select):
    """The axes as [nonempty, hierarchies, tuples, positions shown] and the slicer's coordinates."""
    _, defs, axes, cube, where = select
    check_cube(cube)
    q.define(defs, q)
    coords, used = q.base(), set()
    if where is not None:
        tuples = setof(q, where, coords)
        if len(tuples) != 1:
            raise Fault('The WHERE clause must name one tuple.')
        coords, used = at(coords, tuples[0]), {m.hier for m in tuples[0]}
    result = []
    for number in range(len(axes)):
        found = [a for a in axes if a[0] == number]
        if len(found) != 1:
            raise Fault('Axis %d is missing or given twice.' % number)
        tuples = setof(q, found[0][2], coords)
        hiers = [m.hier for m in tuples[0]] if tuples else []
        if any([m.hier for m in t] != hiers for t in tuples):
            raise Fault('The tuples of the set on axis %d must use the same hierarchies.' % number)
        if used & set(hiers):
            raise Fault('The %s hierarchy already appears in another axis.' % (used & set(hiers)).pop().uname)
        used |= set(hiers)
        result.append([found[0][1], hiers, tuples, range(len(tuples))])
    return result, coords


def run_select(q, select, text):
    axes, coords = axes_of(q, select)
    cells = {}

    def compute():
        for p in positions(axes):
            c = coords
            for a, i in zip(axes, p):
                c = at(c, a[2][i])
            try:
                cells[p] = q.cell(c)
            except (CalcError, RecursionError) as e:  # a member defined through itself recurses
                cells[p] = CalcError(str(e))

    if any(a[0] for a in axes):
        start = time.perf_counter()
        trace('CalculateNonEmptyBegin', '', text)
        compute()
        for k, a in enumerate(axes):
            if a[0]:
                a[3] = sorted({p[k] for p, v in cells.items() if v is not None})
        trace('CalculateNonEmptyEnd', '', text, start)
    start = time.perf_counter()
    trace('SerializeResultsBegin', '', text)
    if not cells:
        compute()
    body = serialize(axes, coords, cells)
    trace('SerializeResultsEnd', '', text, start)
    return body


def positions(axes):
    result = [()]
    for a in axes:
        result = [p + (i,) for i in a[3] for p in result]
    return result


def member_xml(m):
    return ('<Member Hierarchy="%s"><UName>%s</UName><Caption>%s</Caption><LName>%s</LName><LNum>%d</LNum><DisplayInfo>%d</DisplayInfo>'
            '</Member>') % (escape(m.hier.uname), escape(m.uname), escape(m.caption), escape(m.level), m.lnum, len(m.children))


def axis_info(name, hiers):
    return '<AxisInfo name="%s">%s</AxisInfo>' % (name, ''.join((
        '<HierarchyInfo name="{0}"><UName name="{0}.[MEMBER_UNIQUE_NAME]" type="xsd:string"/><Caption name="{0}.[MEMBER_CAPTION]" '
        'type="xsd:string"/><LName name="{0}.[LEVEL_UNIQUE_NAME]" type="xsd:string"/><LNum name="{0}.[LEVEL_NUMBER]" type="xsd:int"/>'
        '<DisplayInfo name="{0}.[DISPLAY_INFO]" type="xsd:unsignedInt"/></HierarchyInfo>').format(escape(h.uname)) for h in hiers))


def serialize(axes, coords, cells):
    slicer = [h for h in HIERS if all(h not in a[1] for a in axes)]
    out = ['<root xmlns="urn:schemas-microsoft-com:xml-analysis:mddataset" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" '
           'xmlns:xsd="http://www.w3.org/2001/XMLSchema"><OlapInfo><CubeInfo><Cube><CubeName>%s</CubeName></Cube></CubeInfo><AxesInfo>' % CUBE]
    out += [axis_info('Axis%d' % k, a[1]) for k, a in enumerate(axes)] + [axis_info('SlicerAxis', slicer)]
    out.append('</AxesInfo><CellInfo><Value name="VALUE"/><FmtValue name="FORMATTED_VALUE" type="xsd:string"/>'
               '<CellOrdinal name="CELL_ORDINAL" type="xsd:unsignedInt"/></CellInfo></OlapInfo><Axes>')
    for k, a in enumerate(axes):
        out.append('<Axis name="Axis%d"><Tuples>%s</Tuples></Axis>' % (k, ''.join(
            '<Tuple>%s</Tuple>' % ''.join(member_xml(m) for m in a[2][i]) for i in a[3])))
    out.append('<Axis name="SlicerAxis"><Tuples>%s</Tuples></Axis></Axes><CellData>' %
               ('<Tuple>%s</Tuple>' % ''.join(member_xml(coords[h]) for h in slicer) if slicer else ''))
    for ordinal, p in enumerate(positions(axes)):
        v = cells.get(p)
        if isinstance(v, CalcError):
            out.append('<Cell CellOrdinal="%d"><FmtValue>#Error %s</FmtValue></Cell>' % (ordinal, escape(str(v))))
        elif v is not None:
            if isinstance(v, (str, bool)):
                kind, value, text = 'string', escape(str(v)), escape(str(v))
            else:
                kind, value, text = 'double', repr(float(v)), str(int(v)) if float(v).is_integer() else '%.15g' % v
            out.append('<Cell CellOrdinal="%d"><Value xsi:type="xsd:%s">%s</Value><FmtValue>%s</FmtValue></Cell>' % (ordinal, kind, value, text))
    return ''.join(out) + '</CellData></root>'


def execute(session, text):
    if not text.strip():
        return None
    session.cancelled = False
    q, start, is_query = Query(session), time.perf_counter(), not re.match(r'\s*(CREATE|ALTER|DROP)\b', text, re.I)
    if is_query:
        trace('QueryBegin', 'MdxQuery', text)
    try:
        node = Parser(text).statement()
        if node[0] == 'select':
            return run_select(q, node, text)
        if node[0] == 'create':
            q.define(node[1], session)
        elif node[0] == 'subcube':
            check_cube(node[1])
            restriction = {}
            for a in axes_of(q, node[2])[0]:
                for k, h in enumerate(a[1]):
                    if h is not MEASURES and all(t[k].key is not None for t in a[2]):
                        restriction[h] = {t[k].key for t in a[2]}
            session.subcube = restriction
        elif node[0] == 'drop':
            check_cube(node[1])
            session.subcube, session.defaults = {}, {}
        else:
            check_cube(node[1])
            hier, member = lookup(q, node[2]), evaluate(q, node[3], q.base())
            if not isinstance(hier, Hier) or not isinstance(member, Member) or member.hier is not hier:
                raise Fault("The default member of '%s' must be a member of that hierarchy." % '.'.join(node[2]))
            session.defaults[hier] = member
    finally:
        if is_query:
            trace('QueryEnd', 'MdxQuery', text, start)


# Discover rowsets; a restriction on any column is honoured
def rowsets():
    base = {'CATALOG_NAME': CATALOG, 'CUBE_NAME': CUBE}
    properties = (('DBMSVersion', '13.0.0'), ('ProviderVersion', '13.0.0'), ('Catalog', CATALOG), ('ServerName', SERVER))
    return {
        'DBSCHEMA_CATALOGS': [{'CATALOG_NAME': CATALOG}],
        'MDSCHEMA_CUBES': [base],
        'MDSCHEMA_DIMENSIONS': [dict(base, DIMENSION_NAME=h.dim, DIMENSION_UNIQUE_NAME='[%s]' % h.dim)
                                for h in HIERS[::-1]],
        'MDSCHEMA_HIERARCHIES': [dict(base, DIMENSION_UNIQUE_NAME='[%s]' % h.dim, HIERARCHY_NAME=h.name or h.dim, HIERARCHY_UNIQUE_NAME=h.uname,
                                      DEFAULT_MEMBER=h.default.uname) for h in HIERS],
        'MDSCHEMA_LEVELS': [dict(base, DIMENSION_UNIQUE_NAME='[%s]' % h.dim, HIERARCHY_UNIQUE_NAME=h.uname, LEVEL_NAME=n,
                                 LEVEL_UNIQUE_NAME='%s.[%s]' % (h.uname, n), LEVEL_NUMBER=i) for h, n, i, _ in LEVELS],
        'MDSCHEMA_MEASURES': [dict(base, MEASURE_NAME=m.caption, MEASURE_UNIQUE_NAME=m.uname, MEASUREGROUP_NAME=MG)
                              for m in MEASURES.members],
        'MDSCHEMA_MEASUREGROUPS': [dict(base, MEASUREGROUP_NAME=MG)],
        'DISCOVER_DATASOURCES': [{'DataSourceName': SERVER, 'DataSourceInfo': 'Data Source=' + SERVER}],
        'DISCOVER_PROPERTIES': [{'PropertyName': n, 'Value': v} for n, v in properties]}


def discover(request, restrictions):
    table = rowsets().get(request.upper())
    if table is None:
        raise Fault("The rowset '%s' is not supported by this server." % request)
    out = ['<root xmlns="urn:schemas-microsoft-com:xml-analysis:rowset" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
           '<xsd:schema xmlns:sql="urn:schemas-microsoft-com:xml-sql" targetNamespace="urn:schemas-microsoft-com:xml-analysis:rowset" '
           'elementFormDefault="qualified"><xsd:complexType name="row"><xsd:sequence>']
    out += ['<xsd:element sql:field="%s" name="%s" type="xsd:%s" minOccurs="0"/>' % (c, c, 'int' if isinstance(v, int) else 'string')
            for c, v in table[0].items()]
    out.append('</xsd:sequence></xsd:complexType></xsd:schema>')
    out += ['<row>%s</row>' % ''.join('<%s>%s</%s>' % (c, escape(str(v)), c) for c, v in r.items())
            for r in table if all(str(r.get(k, values[0])) in values for k, values in restrictions.items())]
    return ''.join(out) + '</root>'


# HTTP and SOAP
SESSIONS = {}
ENVELOPE = '<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">%s<soap:Body>%s</soap:Body></soap:Envelope>'


def new_session():
    return types.SimpleNamespace(members={}, sets={}, subcube={}, defaults={}, cancelled=False)


def handle(body):
    envelope = ET.fromstring(body)
    request, session_id, head = envelope.find('{*}Body')[0], None, ''
    for h in envelope.findall('{*}Header/*'):
        tag = h.tag.split('}')[-1]
        if tag == 'BeginSession':
            session_id = str(uuid.uuid4())
            SESSIONS[session_id] = new_session()
            head = '<soap:Header><Session xmlns="urn:schemas-microsoft-com:xml-analysis" SessionId="%s"/></soap:Header>' % session_id
        elif tag == 'Session':
            session_id = h.get('SessionId')
            if session_id not in SESSIONS:
                raise Fault("The session '%s' was not found." % session_id)
        elif tag == 'EndSession':
            SESSIONS.pop(h.get('SessionId'), None)
    if request.tag.endswith('Discover'):
        restrictions = {r.tag.split('}')[-1]: [v.text or '' for v in r.findall('{*}Value')] or [r.text or '']
                        for r in request.findall('{*}Restrictions/{*}RestrictionList/*')}
        return head, '<DiscoverResponse xmlns="urn:schemas-microsoft-com:xml-analysis"><return>%s</return></DiscoverResponse>' % \
            discover(request.findtext('{*}RequestType', ''), restrictions)
    session = SESSIONS.get(session_id) or new_session()
    if request.find('{*}Command/{*}Cancel') is not None:
        session.cancelled, root = True, None  # the session's running command ends at its next step
    else:
        root = execute(session, request.findtext('{*}Command/{*}Statement', ''))
    return head, '<ExecuteResponse xmlns="urn:schemas-microsoft-com:xml-analysis"><return>%s</return></ExecuteResponse>' % (
        root or '<root xmlns="urn:schemas-microsoft-com:xml-analysis:empty"/>')


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def reply(self, code, text, kind='text/xml', extra=()):
        data = text.encode('utf-8')
        self.send_response(code)
        for k, v in (('Content-Type', kind + '; charset=utf-8'), ('Content-Length', str(len(data)))) + tuple(extra):
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        # for the AMO stand-in: /meta is the server name, then database, cube, measure group lines;
        # /trace?after=ID is the last id, then the later events, one a line, fields tab-separated and escaped
        if self.path == '/meta':
            return self.reply(200, '%s\n%s\t%s\t%s\n' % (SERVER, CATALOG, CUBE, MG), 'text/plain')
        m = re.match(r'/trace\?after=(-?\d+)$', self.path)
        if not m:
            return self.reply(404, 'Not found', 'text/plain')
        with TRACE_LOCK:
            lines = [str(TRACE_ID[0])] + ['\t'.join(str(v).replace('\\', '\\\\').replace('\t', '\\t').replace('\n', '\\n').replace('\r', '\\r')
                                                    for v in e) for e in TRACE if e[0] > int(m.group(1))]
        self.reply(200, '\n'.join(lines) + '\n', 'text/plain')

    def do_POST(self):
        body = b''
        if self.headers.get('Transfer-Encoding', '').lower() == 'chunked':
            size = 1
            while size:
                size = int(self.rfile.readline().split(b';')[0], 16)
                body += self.rfile.read(size + 2)[:size]  # the chunk and its CRLF; the last chunk is empty
        else:
            body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        if not self.headers.get('Authorization'):
            return self.reply(401, 'Authentication required', 'text/plain', [('WWW-Authenticate', 'Basic realm="xmla"')])
        try:
            self.reply(200, ENVELOPE % handle(body.decode('utf-8-sig')))
        except Exception as e:  # a Fault, or a CalcError outside a cell
            message = escape(str(e))
            self.reply(500, ENVELOPE % ('', '<soap:Fault><faultcode>XMLAnalysisError.0xc10a0004</faultcode><faultstring>%s</faultstring><detail>'
                                            '<Error ErrorCode="3238658052" Description="%s" Source="Stand-in server" HelpFile=""/></detail>'
                                            '</soap:Fault>' % (message, message)))

    def log_message(self, *args):
        pass


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    print('Stand-in Analysis Services server on http://127.0.0.1:%d/xmla' % port, flush=True)
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
